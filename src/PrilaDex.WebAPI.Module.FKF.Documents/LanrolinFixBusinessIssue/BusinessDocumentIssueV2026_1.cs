/*
 * Extends the base business document issue model with two optional fields: a KSeF number and a
 * KSeF issue date.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.LanrolinFixBusinessIssue
{
    public class BusinessDocumentIssueV2026_1 : Interface.FKF.Documents.ViewModels.Issue.Business.BusinessDocumentIssue
    {
        public string NumberKSeF { get; set; }
        public DateTime? IssueDateKSeF { get; set; }
    }
}
