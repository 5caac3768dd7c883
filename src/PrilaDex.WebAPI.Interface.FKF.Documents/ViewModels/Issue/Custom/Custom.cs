/*
 * Defines the issue request in which every part of a document is given explicitly. It covers the
 * header, posting records, transactions, settlements, VAT registers, per-tax currency data and
 * relations, mirroring the Document read model. Most fields are nullable, so an omitted value
 * stays null instead of turning into 0 or false. Records address accounts through the numeric
 * DocumentRecordAccountIssue rather than a string, and they can split their value across
 * dimensions. The Simple and PurchaseInvoice shapes reuse the dimension-split types defined here.
 */
using System;
using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.Enums;

namespace PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom
{
    public class DocumentIssue
    {
        public string DocumentNumber { get; set; }
        /// <summary>
        /// YearId is a non-nullable int, so it reads 0 if the caller omits it.
        /// </summary>
        public int YearId { get; set; }
        public string TypeCode { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// IssueDate is the only header date that is not nullable; a request without it gets
        /// DateTime.MinValue.
        /// </summary>
        public DateTime IssueDate { get; set; }
        public DateTime? DocumentDate { get; set; }
        public DateTime? PeriodDate { get; set; }
        public DateTime? OperationDate { get; set; }
        public DateTime? ReceiptDate { get; set; }
        public DateTime? ClearanceDate { get; set; }
        public int? ContractorPosition { get; set; }
        /// <summary>
        /// Contractor and buyer-or-seller positions are both optional ints.
        /// </summary>
        public int? BuyerOrSellerContractorPosition { get; set; }
        public string Currency { get; set; }
        /// <summary>
        /// The rate, rate table id and rate type are all optional, so any of them may be sent
        /// alone.
        /// </summary>
        public decimal? CurrencyRate { get; set; }
        public int? CurrencyRateTableId { get; set; }
        public enumCurrencyRateType? CurrencyRateType { get; set; }
        public int? Marker { get; set; }
        public enumFKSplitPaymentType? SplitPaymentType { get; set; }
        public enumJPK_V7DocumentAttribute? JPK_V7Attributes { get; set; }
        /// <summary>
        /// Header amounts and balances are nullable, so a caller can send a subset of them.
        /// </summary>
        public decimal? Value { get; set; }
        public decimal? ValuePLN { get; set; }
        public decimal? ValueParallel { get; set; }
        public decimal? ValueOffVatRegistry { get; set; }
        public decimal? OpeningBalance { get; set; }
        public decimal? RecordsBalance { get; set; }
        public Guid? eArchiveId { get; set; }
        /// <summary>
        /// The KSeF number and date can be supplied on issue, matching the read model's KSeF
        /// fields.
        /// </summary>
        public string NumberKSeF { get; set; }
        public DateTime? IssueDateKSeF { get; set; }
        /// <summary>
        /// IsSmeProcedure is a plain bool and defaults to false.
        /// </summary>
        public bool IsSmeProcedure { get; set; }
        public List<int> Features { get; set; }
        public List<DocumentRecordIssue> Records { get; set; }
        public List<DocumentSettlementIssue> Settlements { get; set; }
        public List<DocumentTransactionIssue> Transactions { get; set; }
        public List<DocumentVatRegisterIssue> VatRegisters { get; set; }
        /// <summary>
        /// VAT and CIT/PIT currency blocks are separate optional objects.
        /// </summary>
        public DocumentVatRegisterCurrencyIssue CurrencyVAT { get; set; }
        public DocumentVatRegisterCurrencyIssue CurrencyCIT_PIT { get; set; }
        /// <summary>
        /// Relations point to other documents by number and date, not by id.
        /// </summary>
        public List<DocumentRelationIssue> Relations { get; set; }
    }

    public class DocumentRecordIssue
    {
        /// <summary>
        /// No and SplitNo are non-nullable ints, so a record always has a position, 0 if omitted.
        /// </summary>
        public int No { get; set; }
        public int SplitNo { get; set; }
        /// <summary>
        /// The account is a structured set of numeric levels, not a string as in the read model.
        /// </summary>
        public DocumentRecordAccountIssue Account { get; set; }
        /// <summary>
        /// Side uses the FKConfigurator SettingSide enum here, while the read model and the Simple
        /// and PurchaseInvoice records use enumSideType.
        /// </summary>
        public PrilaDex.WebAPI.Interface.Enums.FKConfigurator.SettingSide Side { get; set; }
        public decimal? Value { get; set; }
        public decimal? ValuePLN { get; set; }
        public string Currency { get; set; }
        public decimal? CurrencyRate { get; set; }
        public int? CurrencyRateTableId { get; set; }
        public enumCurrencyRateType? CurrencyRateType { get; set; }
        public string Description { get; set; }
        public enumRecordDecsriptionKind? DescriptionKind { get; set; }
        public enumParallelType? ParallelType { get; set; }
        public string DocumentNumber { get; set; }
        public DateTime? KPKWDate { get; set; }
        /// <summary>
        /// ReportAccount is bool?, so an omitted value stays null rather than false.
        /// </summary>
        public bool? ReportAccount { get; set; }
        public List<int> Features { get; set; }
        public List<DocumentTransactionIssue> Transactions { get; set; }
        public List<DocumentSettlementIssue> Settlements { get; set; }
        /// <summary>
        /// DimensionSplits divide a record's value into parts, each tagged with dimension values.
        /// </summary>
        public List<DocumentRecordDimensionSplitIssue> DimensionSplits { get; set; }
    }

    public class DocumentRecordDimensionSplitIssue
    {
        /// <summary>
        /// SplitValue is a non-nullable decimal, and each split lists its own dimensions.
        /// </summary>
        public decimal SplitValue { get; set; }
        public List<DocumentRecordDimensionIssue> Dimensions { get; set; }
    }

    public class DocumentRecordDimensionIssue
    {
        /// <summary>
        /// A dimension is addressed by an int Index and given a string Value.
        /// </summary>
        public int Index { get; set; }
        public string Value { get; set; }
    }

    public class DocumentTransactionIssue
    {
        /// <summary>
        /// TransactionId is nullable, so a transaction entry may carry no id.
        /// </summary>
        public int? TransactionId { get; set; }
        public decimal? Value { get; set; }
        public decimal? ValuePLN { get; set; }
        public string Currency { get; set; }
        public decimal? CurrencyRate { get; set; }
        public enumTransactionInterestType? InterestType { get; set; }
        public decimal? InterestRate { get; set; }
        public bool? Advance { get; set; }
        public DateTime? MaturityDate { get; set; }
        public decimal? RKP { get; set; }
        public int? BankAccountId { get; set; }
        /// <summary>
        /// Marker is nullable, so a transaction may be left unmarked.
        /// </summary>
        public int? Marker { get; set; }
    }

    public class DocumentSettlementIssue
    {
        /// <summary>
        /// A settlement can refer to a transaction by optional id and to the settled document by
        /// number.
        /// </summary>
        public int? TransactionId { get; set; }
        public string SettledDocument { get; set; }
        public decimal? Value { get; set; }
        public decimal? ValuePLN { get; set; }
        public string Currency { get; set; }
        public decimal? CurrencyRate { get; set; }
        /// <summary>
        /// The foreign currency, rate and value give a second currency next to Currency and
        /// CurrencyRate.
        /// </summary>
        public string CurrencyForeign { get; set; }
        public decimal? CurrencyRateForeign { get; set; }
        public decimal? ValueForeign { get; set; }
    }

    public class DocumentVatRegisterIssue
    {
        /// <summary>
        /// DefinitionId is the only non-nullable field of a register entry, so it reads 0 when
        /// omitted.
        /// </summary>
        public int DefinitionId { get; set; }
        public enumVatRegisterTypeABCD? Type { get; set; }
        public DateTime? Period { get; set; }
        public enumVatRegisterPeriodType? PeriodType { get; set; }
        public bool? Chargable { get; set; }
        public bool? UE { get; set; }
        public bool? Service { get; set; }
        public string VatRate { get; set; }
        public decimal? NetValue { get; set; }
        public decimal? NetValuePLN { get; set; }
        public decimal? VatValue { get; set; }
        public decimal? VatValuePLN { get; set; }
        public decimal? GrossValue { get; set; }
        public decimal? GrossValuePLN { get; set; }
        public int? Marker { get; set; }
        public int? SplitNo { get; set; }
        public int? ContractorPosition { get; set; }
        public DateTime? DocumentDate { get; set; }
        public DateTime? ReceiptDate { get; set; }
        public enumJPK_V7ProductGroup? JPK_V7ProductGroups { get; set; }
        /// <summary>
        /// The OSS delivery and shipping countries are strings, the correction date is optional,
        /// and the delivery kind is an optional enum.
        /// </summary>
        public string OssDeliveryCountry { get; set; }
        public string OssShippingCountry { get; set; }
        public DateTime? OssCorrectionDate { get; set; }
        public enumOssDeliveryKind? OssDeliveryKind { get; set; }
    }

    public class DocumentVatRegisterCurrencyIssue
    {
        public string Currency { get; set; }
        public decimal? CurrencyRate { get; set; }
        public DateTime? CurrencyRateTableDate { get; set; }
        public int? CurrencyRateTableId { get; set; }
    }

    /// <summary>
    /// A relation names the other document by number, date and an optional contractor position
    /// rather than by DocumentId and YearId as in the read model.
    /// </summary>
    public class DocumentRelationIssue
    {
        public string DocumentNumber { get; set; }
        public DateTime DocumentDate { get; set; }
        public int? ContractorPosition { get; set; }
    }
}
