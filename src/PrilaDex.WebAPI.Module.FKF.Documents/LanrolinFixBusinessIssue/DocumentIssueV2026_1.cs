/*
 * Extends DocumentIssue with two settable fields, NumberKSeF and a nullable IssueDateKSeF, and has
 * no logic of its own.
 */
using System;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom;

namespace PrilaDex.WebAPI.Module.FKF.Documents.LanrolinFixBusinessIssue;

public class DocumentIssueV2026_1 : DocumentIssue
{

    public string NumberKSeF { get; set; }

    public DateTime? IssueDateKSeF { get; set; }

}
