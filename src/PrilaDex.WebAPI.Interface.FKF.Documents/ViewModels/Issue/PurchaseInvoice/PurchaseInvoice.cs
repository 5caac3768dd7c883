/*
 * Defines the purchase-invoice issue request taken by the matching AddNew and Validate. Unlike the
 * Custom shape, header fields such as ContractorPosition, Currency data, Marker and
 * SplitPaymentType are non-nullable, so an omitted value becomes 0 or the enum's zero value. The
 * document implements IDocumentIssueExtended and the record implements IDocumentRecordIssue. Code
 * working through those interfaces can therefore read year, type code, features, contractor,
 * currency and rate table without knowing the concrete shape. VAT register, transaction and
 * settlement types derive from the sale-invoice ones, and transactions add RKP.
 */
using System;
using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Predefined;

namespace PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice
{
    public class DocumentIssue : IDocumentIssueExtended
    {
        public string DocumentNumber { get; set; }
        public int YearId { get; set; }
        public string TypeCode { get; set; }
        public string Content { get; set; }
        public DateTime IssueDate { get; set; }
        public DateTime? DocumentDate { get; set; }
        public DateTime? PeriodDate { get; set; }
        public DateTime? OperationDate { get; set; }
        public DateTime? ReceiptDate { get; set; }
        /// <summary>
        /// ContractorPosition and CurrencyRateTableId are plain ints, which satisfies the int
        /// members of IDocumentIssueExtended.
        /// </summary>
        public int ContractorPosition { get; set; }
        public string Currency { get; set; }
        public decimal CurrencyRate { get; set; }
        public int CurrencyRateTableId { get; set; }
        public enumCurrencyRateType CurrencyRateType { get; set; }
        public int Marker { get; set; }
        public enumFKSplitPaymentType SplitPaymentType { get; set; }
        /// <summary>
        /// JPK_V7Attributes stays nullable, unlike the other header enums here.
        /// </summary>
        public enumJPK_V7DocumentAttribute? JPK_V7Attributes { get; set; }
        public bool IsSmeProcedure { get; set; }
        public List<int> Features { get; set; }
        /// <summary>
        /// Records, VAT registers, transactions and settlements are uninitialized lists and stay
        /// null when omitted.
        /// </summary>
        public List<DocumentRecordIssue> Records { get; set; }
        public List<DocumentVatRegisterIssue> VatRegisters { get; set; }
        public List<DocumentTransactionIssue> Transactions { get; set; }
        public List<DocumentSettlementIssue> Settlements { get; set; }
    }

    public class DocumentRecordIssue : IDocumentRecordIssue
    {
        public int No { get; set; }
        public int SplitNo { get; set; }
        public DocumentRecordAccountIssue Account { get; set; }
        /// <summary>
        /// Side uses enumSideType, not the SettingSide enum of the Custom record.
        /// </summary>
        public enumSideType Side { get; set; }
        /// <summary>
        /// Value and ValuePLN are non-nullable, so an omitted amount reads as 0.
        /// </summary>
        public decimal Value { get; set; }
        public decimal ValuePLN { get; set; }
        public string Description { get; set; }
        public enumRecordDecsriptionKind DescriptionKind { get; set; }
        public enumParallelType ParallelType { get; set; }
        public List<int> Features { get; set; }
        public List<DocumentTransactionIssue> Transactions { get; set; }
        public List<DocumentSettlementIssue> Settlements { get; set; }
        /// <summary>
        /// Dimension splits reuse the Custom types through the using directive.
        /// </summary>
        public List<DocumentRecordDimensionSplitIssue> DimensionSplits { get; set; }
    }

    /// <summary>
    /// Adds nothing to its base and keeps the same members under this namespace's name.
    /// </summary>
    public class DocumentVatRegisterIssue : SaleInvoice.DocumentVatRegisterIssue
    {
    }

    public class DocumentTransactionIssue : SaleInvoice.DocumentTransactionIssue
    {
        /// <summary>
        /// RKP is added as a non-nullable decimal on top of the inherited members.
        /// </summary>
        public decimal RKP { get; set; }
    }

    public class DocumentSettlementIssue : SaleInvoice.DocumentSettlementIssue
    {
    }
}
