/*
 * Defines the smallest issue request. Its header carries number, year, type code, content, issue,
 * document and operation dates, marker and features, and its records carry only PLN amounts. It
 * implements IDocumentIssue but not the extended interface, so it has no contractor or currency
 * fields. Transactions and settlements are defined here with mostly non-nullable fields, while
 * record dimension splits reuse the Custom types.
 */
using System;
using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Predefined;

namespace PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Simple
{
    public class DocumentIssue : IDocumentIssue
    {
        public string DocumentNumber { get; set; }
        public int YearId { get; set; }
        public string TypeCode { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// IssueDate is non-nullable, while DocumentDate and OperationDate may be left out.
        /// </summary>
        public DateTime IssueDate { get; set; }
        public DateTime? DocumentDate { get; set; }
        public DateTime? OperationDate { get; set; }
        /// <summary>
        /// Marker is a plain int, so it reads 0 when omitted.
        /// </summary>
        public int Marker { get; set; }
        public List<int> Features { get; set; }
        public List<DocumentRecordIssue> Records { get; set; }
    }

    public class DocumentRecordIssue : IDocumentRecordIssue
    {
        public int No { get; set; }
        public int SplitNo { get; set; }
        public DocumentRecordAccountIssue Account { get; set; }
        public enumSideType Side { get; set; }
        /// <summary>
        /// Only ValuePLN is present, with no Value or currency, so records are stated in PLN alone.
        /// </summary>
        public decimal ValuePLN { get; set; }
        public string Description { get; set; }
        public enumRecordDecsriptionKind DescriptionKind { get; set; }
        public enumParallelType ParallelType { get; set; }
        public List<int> Features { get; set; }
        public List<DocumentTransactionIssue> Transactions { get; set; }
        public List<DocumentSettlementIssue> Settlements { get; set; }
        public List<DocumentRecordDimensionSplitIssue> DimensionSplits { get; set; }
    }

    /// <summary>
    /// A transaction here has no id, account or currency; it holds only its PLN amount, interest
    /// settings, advance flag and optional due date.
    /// </summary>
    public class DocumentTransactionIssue
    {
        public decimal ValuePLN { get; set; }
        public enumTransactionInterestType InterestType { get; set; }
        public decimal InterestRate { get; set; }
        public bool Advance { get; set; }
        public DateTime? MaturityDate { get; set; }
    }

    public class DocumentSettlementIssue
    {
        /// <summary>
        /// TransactionId is nullable, but Value and ValuePLN are required decimals that default to
        /// 0.
        /// </summary>
        public int? TransactionId { get; set; }
        public string SettledDocument { get; set; }
        public decimal Value { get; set; }
        public decimal ValuePLN { get; set; }
    }
}
