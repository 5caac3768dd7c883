/*
 * Holds the data of an FK document being issued: header fields, dates, contractor positions,
 * currency settings and amounts, plus the document's records, settlements, transactions, VAT
 * registers, relations and feature ids. Its only behaviour is SanitizeDateFields, which rewrites
 * four of the optional dates using a shared extension method.
 */
using System;
using System.Collections.Generic;
using PrilaDex.WebAPI.Base.ExtensionMethods;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom;

namespace PrilaDex.WebAPI.Module.FKF.Documents.BusinessModels;

public class DocumentIssueBusinessModel
{
    public string DocumentNumber { get; set; }
    public int YearId { get; set; }
    public string TypeCode { get; set; }
    public string Content { get; set; }
    public DateTime IssueDate { get; set; }
    /// <summary>
    /// These dates stay null when not supplied. SanitizeDateFields reworks only DocumentDate,
    /// OperationDate, PeriodDate and ReceiptDate, so IssueDate, ClearanceDate and IssueDateKSeF
    /// keep the values they were given.
    /// </summary>
    public DateTime? DocumentDate { get; set; }
    public DateTime? PeriodDate { get; set; }
    public DateTime? OperationDate { get; set; }
    public DateTime? ReceiptDate { get; set; }
    public DateTime? ClearanceDate { get; set; }
    public int? ContractorPosition { get; set; }
    public int? BuyerOrSellerContractorPosition { get; set; }
    public string Currency { get; set; }
    public decimal? CurrencyRate { get; set; }
    public int? CurrencyRateTableId { get; set; }
    public enumCurrencyRateType? CurrencyRateType { get; set; }
    public int? Marker { get; set; }
    public enumFKSplitPaymentType? SplitPaymentType { get; set; }
    public enumJPK_V7DocumentAttribute? JPK_V7Attributes { get; set; }
    public decimal? Value { get; set; }
    public decimal? ValuePLN { get; set; }
    public decimal? ValueParallel { get; set; }
    public decimal? ValueOffVatRegistry { get; set; }
    public decimal? OpeningBalance { get; set; }
    public decimal? RecordsBalance { get; set; }
    public Guid? eArchiveId { get; set; }
    public string NumberKSeF { get; set; }
    public DateTime? IssueDateKSeF { get; set; }

    public List<DocumentRecordIssue> Records { get; set; }
    public List<DocumentSettlementIssue> Settlements { get; set; }
    public List<DocumentTransactionIssue> Transactions { get; set; }
    public List<DocumentVatRegisterIssue> VatRegisters { get; set; }
    public DocumentVatRegisterCurrencyIssue CurrencyVAT { get; set; }
    public DocumentVatRegisterCurrencyIssue CurrencyCIT_PIT { get; set; }
    public List<DocumentRelationIssue> Relations { get; set; }
    public List<int> Features { get; set; }

    public bool IsSmeProcedure { get; set; }

    /// <summary>
    /// Each of the four properties gets the value that SafeSqlDateTimeOrNow returns for its current
    /// value, null included. The other date properties are not changed.
    /// </summary>
    public void SanitizeDateFields()
    {
        DocumentDate = DocumentDate.SafeSqlDateTimeOrNow();
        OperationDate = OperationDate.SafeSqlDateTimeOrNow();
        PeriodDate = PeriodDate.SafeSqlDateTimeOrNow();
        ReceiptDate = ReceiptDate.SafeSqlDateTimeOrNow();
    }
}
