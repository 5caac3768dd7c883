/*
 * Describes the full read model of one accounting document. It covers header dates and numbering,
 * contractor positions, amounts in several currencies, currency rate data and tax and KSeF fields.
 * It also nests records, settlements, transactions, VAT registers, relations and messages.
 * Settlements and transactions appear both on the document and inside each DocumentRecord.
 * Accounts are given both as a string and as an Account object. The list properties have no
 * initializer, so they stay null unless the producer fills them.
 */
using System;
using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Common.ViewModels;

namespace PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels
{
    public class Document
    {
        public int Id { get; set; }
        public string DocumentNumber { get; set; }
        public enumDocumentSource Source { get; set; }
        public int YearId { get; set; }
        public int SettlementId { get; set; }
        /// <summary>
        /// All header dates are nullable, so a consumer must expect any of them to be missing.
        /// </summary>
        public DateTime? DocumentDate { get; set; }
        public DateTime? PeriodDate { get; set; }
        public DateTime? OperationDate { get; set; }
        public DateTime? IssueDate { get; set; }
        public DateTime? ReceiptDate { get; set; }
        public DateTime? ClearenceDate { get; set; }
        public DateTime? CorrectionDate { get; set; }
        public string CorrectionNumber { get; set; }
        public string TypeCode { get; set; }
        public int NumberInSeries { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// Three separate contractor positions can be set, and each is nullable.
        /// </summary>
        public int? ContractorPosition { get; set; }
        public int? TrilateralContractorPosition { get; set; }
        public int? BuyerOrSellerContractorPosition { get; set; }
        /// <summary>
        /// Value, ValuePLN and ValueParallel are independent decimals, and no relation between them
        /// is enforced here.
        /// </summary>
        public decimal Value { get; set; }
        public decimal ValuePLN { get; set; }
        public decimal ValueParallel { get; set; }
        public string Currency { get; set; }
        /// <summary>
        /// CurrencyRate is a plain decimal. The table it came from is optional
        /// (CurrencyRateTableId), and CurrencyRateType records how the rate was taken.
        /// </summary>
        public decimal CurrencyRate { get; set; }
        public int? CurrencyRateTableId { get; set; }
        public enumCurrencyRateType CurrencyRateType { get; set; }
        public decimal ValueOffVatRegistry { get; set; }
        public decimal OpeningBalance { get; set; }
        public decimal RecordsBalance { get; set; }
        /// <summary>
        /// Marker is a non-nullable int, so "no marker" cannot be told apart from 0 in this shape.
        /// </summary>
        public int Marker { get; set; }
        public enumFKSplitPaymentType SplitPaymentType { get; set; }
        public enumJPK_V7DocumentAttribute JPK_V7Attributes { get; set; }
        /// <summary>
        /// KSeF status, number and issue date are kept together. eArchiveId is a nullable Guid and
        /// is null when no archive entry exists.
        /// </summary>
        public enumKSeFInvoiceStatus StatusKSeF { get; set; }
        public string NumberKSeF { get; set; }
        public DateTime? IssueDateKSeF { get; set; }
        public Guid? eArchiveId { get; set; }
        public DateTime? MaturityDate { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string Origin { get; set; }
        /// <summary>
        /// Records holds the posting lines. Each record carries its own settlements and
        /// transactions as well as the document-level lists below.
        /// </summary>
        public List<DocumentRecord> Records { get; set; }
        public List<DocumentSettlement> Settlements { get; set; }
        public List<DocumentTransaction> Transactions { get; set; }
        public List<DocumentVatRegister> VatRegisters { get; set; }
        /// <summary>
        /// Two separate currency blocks of the same type are kept, one for VAT and one for CIT/PIT,
        /// so their rates may differ.
        /// </summary>
        public DocumentVatRegisterCurrency CurrencyVAT { get; set; }
        public DocumentVatRegisterCurrency CurrencyCIT_PIT { get; set; }
        /// <summary>
        /// Features holds bare int identifiers rather than Feature objects.
        /// </summary>
        public List<int> Features { get; set; }
        public List<DocumentRelation> Relations { get; set; }
        /// <summary>
        /// Messages are typed by enumFKDocumentMessageType, so a consumer can sort them by kind.
        /// </summary>
        public List<DocumentMessage> FKMessages { get; set; }
    }

    /// <summary>
    /// Derives from Document without adding members, so it serializes with exactly the same
    /// properties as its base.
    /// </summary>
    public class DocumentV2 : Document
    {
    }

    /// <summary>
    /// A record is placed by No and SplitNo and posts to one account on one Side.
    /// </summary>
    public class DocumentRecord
    {
        public int Id { get; set; }
        public int No { get; set; }
        public int SplitNo { get; set; }
        public string Account { get; set; }
        /// <summary>
        /// Account_Full gives the structured account next to the Account string, and both describe
        /// the same posting.
        /// </summary>
        public Account Account_Full { get; set; }
        public enumSideType Side { get; set; }
        public enumSplitType SplitType { get; set; }
        public enumSplitOpposingAccountType SplitOpposingAccountType { get; set; }
        public enumParallelType ParallelType { get; set; }
        /// <summary>
        /// RecordVat is a plain bool and defaults to false.
        /// </summary>
        public bool RecordVat { get; set; }
        public string Description { get; set; }
        public enumRecordDecsriptionKind DescriptionKind { get; set; }
        public decimal ValuePLN { get; set; }
        public decimal Value { get; set; }
        public string Currency { get; set; }
        public int? CurrencyRateTableId { get; set; }
        public enumCurrencyRateType CurrencyRateType { get; set; }
        /// <summary>
        /// Each record has its own currency, rate table, rate type and rate, which may differ from
        /// the document header.
        /// </summary>
        public decimal CurrencyRate { get; set; }
        public string DocumentNumber { get; set; }
        public bool ReportAccount { get; set; }
        public DateTime? KPKWDate { get; set; }
        public List<int> Features { get; set; }
        /// <summary>
        /// Record-level settlements and transactions use the same types as the document-level
        /// lists.
        /// </summary>
        public List<DocumentSettlement> Settlements { get; set; }
        public List<DocumentTransaction> Transactions { get; set; }
    }

    public class DocumentSettlement
    {
        public int Id { get; set; }
        /// <summary>
        /// TransactionId is a non-nullable int, so an unset link reads as 0.
        /// </summary>
        public int TransactionId { get; set; }
        public enumSideType Side { get; set; }
        public string Account { get; set; }
        public Account Account_Full { get; set; }
        public decimal Value { get; set; }
        public decimal ValuePLN { get; set; }
        public string Currency { get; set; }
        public decimal CurrencyRate { get; set; }
        /// <summary>
        /// The foreign currency, its rate and its value form a second currency triple beside
        /// Currency and CurrencyRate.
        /// </summary>
        public string CurrencyForeign { get; set; }
        public decimal CurrencyRateForeign { get; set; }
        public decimal ValueForeign { get; set; }
        /// <summary>
        /// SettledDocument names the settled document as text, not by id.
        /// </summary>
        public string SettledDocument { get; set; }
    }

    public class DocumentTransaction
    {
        public int Id { get; set; }
        public enumSideType Side { get; set; }
        public string Account { get; set; }
        public Account Account_Full { get; set; }
        /// <summary>
        /// MaturityDate is nullable, so a transaction may have no due date.
        /// </summary>
        public DateTime? MaturityDate { get; set; }
        public bool Advance { get; set; }
        public decimal Value { get; set; }
        public decimal ValuePLN { get; set; }
        public string Currency { get; set; }
        public decimal CurrencyRate { get; set; }
        /// <summary>
        /// InterestType and InterestRate are kept apart, so the rate is read under the chosen type.
        /// </summary>
        public enumTransactionInterestType InterestType { get; set; }
        public decimal InterestRate { get; set; }
        public decimal RKP { get; set; }
        /// <summary>
        /// BankAccountId is nullable and holds an id only.
        /// </summary>
        public int? BankAccountId { get; set; }
    }

    public class DocumentVatRegister
    {
        public int Id { get; set; }
        public int DefinitionId { get; set; }
        /// <summary>
        /// Period is paired with PeriodType, which states how the date is read.
        /// </summary>
        public DateTime? Period { get; set; }
        public enumVatRegisterPeriodType PeriodType { get; set; }
        public enumVatRegisterTypeABCD Type { get; set; }
        public bool Service { get; set; }
        public bool UE { get; set; }
        public bool Chargable { get; set; }
        public DateTime? DocumentDate { get; set; }
        public DateTime? ReceiptDate { get; set; }
        public int SplitNo { get; set; }
        public int? ContractorPosition { get; set; }
        /// <summary>
        /// VatRate is a string, not a number, so rates are compared as text.
        /// </summary>
        public string VatRate { get; set; }
        /// <summary>
        /// Gross, net and VAT amounts each come in the document currency and in PLN; nothing here
        /// enforces that gross equals net plus VAT.
        /// </summary>
        public decimal GrossValue { get; set; }
        public decimal GrossValuePLN { get; set; }
        public decimal NetValue { get; set; }
        public decimal NetValuePLN { get; set; }
        public decimal VatValue { get; set; }
        public decimal VatValuePLN { get; set; }
        public decimal ToPay { get; set; }
        public int Marker { get; set; }
        public enumJPK_V7ProductGroup JPK_V7ProductGroups { get; set; }
        public string CorrectionNumber { get; set; }
        public DateTime? CorrectionDate { get; set; }
    }

    /// <summary>
    /// Used twice on Document, once for VAT and once for CIT/PIT.
    /// </summary>
    public class DocumentVatRegisterCurrency
    {
        public string Currency { get; set; }
        public decimal CurrencyRate { get; set; }
        public DateTime? CurrencyRateTableDate { get; set; }
        public int? CurrencyRateTableId { get; set; }
    }

    public class DocumentRelation
    {
        public int DocumentId { get; set; }
        public int YearId { get; set; }
        public string DocumentNumber { get; set; }
        /// <summary>
        /// DocumentDate is non-nullable here, unlike the nullable dates on Document.
        /// </summary>
        public DateTime DocumentDate { get; set; }
    }

    public class DocumentMessage
    {
        public enumFKDocumentMessageType Type { get; set; }
        public string Message { get; set; }
    }
}
