/*
 * Defines read-only contracts shared by the predefined issue shapes. They cover a document's year,
 * type code and features. The extended form adds contractor position, currency and rate table id,
 * and a separate contract covers a record's features.
 */
using System.Collections.Generic;

namespace PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Predefined
{
    public interface IDocumentIssue
    {
        int YearId { get; }
        string TypeCode { get; }
        List<int> Features { get; }
    }

    public interface IDocumentIssueExtended : IDocumentIssue
    {
        int ContractorPosition { get; }
        string Currency { get; }
        /// <summary>
        /// Every member is get-only here, so implementers may expose setters while callers through
        /// the interface can only read.
        /// </summary>
        int CurrencyRateTableId { get; }
    }

    public interface IDocumentRecordIssue
    {
        List<int> Features { get; }
    }
}
