/*
 * Defines a request for issuing a document in business terms. Type, feature, accounting scheme,
 * contractor, contractor type and department are given as strings. Amounts come as positions with
 * net, VAT and gross values instead of posting records. Each position can name up to twenty
 * accounts in fixed slots. Corrections list the documents a correction refers to by number and
 * date.
 */
using System;
using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.Enums;

namespace PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Business
{
    public class BusinessDocumentIssue
    {
        public string DocumentType { get; set; }
        public string DocumentTypeFeature { get; set; }
        public string AccountingScheme { get; set; }
        public string DocumentNumber { get; set; }
        public string Description { get; set; }
        public DateTime? IssueDate { get; set; }
        public DateTime? DocumentDate { get; set; }
        public DateTime? OperationDate { get; set; }
        public DateTime? ReceiptDate { get; set; }
        public DateTime? MaturityDate { get; set; }
        /// <summary>
        /// The contractor can be given as a position number or as text, and both are optional.
        /// </summary>
        public int? ContractorPosition { get; set; }
        public string Contractor { get; set; }
        public string ContractorType { get; set; }
        public string Department { get; set; }
        public string Currency { get; set; }
        /// <summary>
        /// CurrencyRate and Marker are nullable, so an omitted value stays null rather than
        /// becoming 0.
        /// </summary>
        public decimal? CurrencyRate { get; set; }
        public int? Marker { get; set; }
        /// <summary>
        /// SetTransactionMarker is a plain bool, so it is false when omitted.
        /// </summary>
        public bool SetTransactionMarker { get; set; }
        /// <summary>
        /// SplitPaymentType is non-nullable and takes the enum's zero value when omitted.
        /// </summary>
        public enumFKSplitPaymentType SplitPaymentType { get; set; }
        /// <summary>
        /// ForManualVerification is a plain bool that defaults to false.
        /// </summary>
        public bool ForManualVerification { get; set; }
        /// <summary>
        /// Both lists have no initializer and stay null when the request omits them.
        /// </summary>
        public List<BusinessDocumentPositionIssue> Positions { get; set; }
        public List<BusinessDocumentCorrectionIssue> Corrections { get; set; }
    }

    public class BusinessDocumentPositionIssue
    {
        /// <summary>
        /// PositionType is nullable, so a position may leave its scheme position type unset.
        /// </summary>
        public enumAccountingSchemePositionType? PositionType { get; set; }
        public string VatRate { get; set; }
        /// <summary>
        /// All six amounts are non-nullable decimals, so an omitted amount reads as 0, not null.
        /// </summary>
        public decimal NetValue { get; set; }
        public decimal NetValuePLN { get; set; }
        public decimal VatValue { get; set; }
        public decimal VatValuePLN { get; set; }
        public decimal GrossValue { get; set; }
        public decimal GrossValuePLN { get; set; }
        /// <summary>
        /// JPK_V7ProductGroups is nullable on positions, unlike the read model's register field.
        /// </summary>
        public enumJPK_V7ProductGroup? JPK_V7ProductGroups { get; set; }
        public string Product { get; set; }
        public string ProductType { get; set; }
        public string CostType { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The twenty account slots are independent strings; any of them may be null.
        /// </summary>
        public string Account01 { get; set; }
        public string Account02 { get; set; }
        public string Account03 { get; set; }
        public string Account04 { get; set; }
        public string Account05 { get; set; }
        public string Account06 { get; set; }
        public string Account07 { get; set; }
        public string Account08 { get; set; }
        public string Account09 { get; set; }
        public string Account10 { get; set; }
        public string Account11 { get; set; }
        public string Account12 { get; set; }
        public string Account13 { get; set; }
        public string Account14 { get; set; }
        public string Account15 { get; set; }
        public string Account16 { get; set; }
        public string Account17 { get; set; }
        public string Account18 { get; set; }
        public string Account19 { get; set; }
        public string Account20 { get; set; }
    }

    public class BusinessDocumentCorrectionIssue
    {
        public string DocumentNumber { get; set; }
        /// <summary>
        /// DocumentDate is non-nullable, so an omitted date becomes DateTime.MinValue.
        /// </summary>
        public DateTime DocumentDate { get; set; }
    }
}
