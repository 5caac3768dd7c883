// Stand-in for the PrilaDex WebAPI server's PrilaDex.WebAPI.Interface (not available here; its FKF.Documents contract is the module's): only what the module uses.
using System;
using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Interface.Enums;

namespace PrilaDex.WebAPI.Interface.Enums
{
    /// <summary>Source of a document (field zrodlo); the numbers go to SQL procedures.</summary>
    public enum enumDocumentSource
    {
        Buffer = 0,
        AccountingBook = 1,
        InterimSchema = 2,
        Import = 3
    }

    /// <summary>Order of the paged document list; the number goes to the SQL procedure.</summary>
    public enum enumOrderByType
    {
        Ascending = 0,
        Descending = 1
    }

    /// <summary>
    /// Character of an FK document type (column dWzor). The names that the module's versions give one character share its
    /// value: 2 purchase invoice, 3 sale invoice, 11 purchase invoice correction, 12 sale invoice correction.
    /// </summary>
    public enum enumFKDocumentCharacter
    {
        Normal = 1,

        [EnumPolishName("Faktura zakupu")]
        InvoicePurchase = 2,
        PurchaseInvoice = 2,
        FK_DocumentPurchaseInvoice = 2,
        VAT_Purchase = 2,
        ReversalDocument = 2,

        [EnumPolishName("Faktura sprzedaży")]
        InvoiceSale = 3,
        SaleInvoice = 3,
        FK_DocumentSalesInvoice = 3,
        VAT_Sale = 3,
        SaleCorrection = 3,
        VatRegistryReceiptDocument = 3,
        CorrectionOfDocument = 3,

        [EnumPolishName("Korekta faktury zakupu")]
        FreeDocumentPurchase = 11,
        PurchaseInvoiceCorrection = 11,
        FK_DocumentPurchaseInvoiceCorrection = 11,
        CorrectiveDocument = 11,
        MagazineCorrection = 11,
        ReversalDocumentCorrections = 11,

        [EnumPolishName("Korekta faktury sprzedaży")]
        FreeDocumentSale = 12,
        SaleInvoiceCorrection = 12,
        FK_DocumentSalesInvoiceCorrection = 12,
        IncorrectCorrectiveDocument = 12,
        FinanceCorrection = 12,
        CorrectionOfDocumentCorrections = 12,

        VAT_MarginPurchase = 301,
        VAT_MarginSale = 306,
        PZ = 302,
        dcFeePaid = 302,
        ZZ = 303,
        dcInvoiceReceived = 303,
        ZZWNT = 304,
        dcInvoiceReceivedKPiR = 304,
        ZK = 305,
        dcFeeReceived = 305
    }

    /// <summary>Type of an FK engine message (the engine's numbers).</summary>
    public enum enumFKDocumentMessageType
    {
        Error = 0,
        Warning = 1
    }

    [Flags]
    public enum enumJPK_V7DocumentAttribute
    {
        None = 0
    }

    [Flags]
    public enum enumJPK_V7ProductGroup
    {
        None = 0
    }

    /// <summary>Field TypExt of a VAT position.</summary>
    public enum enumCurrencyRateTypeVAT
    {
        VAT = 1,
        CIT_PIT = 2
    }

    /// <summary>Parallel record (2025 and 2026.2 name the same kinds differently); the order matters (compared &gt; None).</summary>
    public enum enumParallelType
    {
        None = 0,
        NotPass = 1,
        ValSpecial = 1,
        OnlyPass = 2,
        EuroVATSpecial = 2,
        PurchaseVat = 3,
        AmountVATSpecial = 3,
        SalesVat = 4,
        Debt7 = 4
    }

    public enum enumSideType
    {
        Debit,
        Credit
    }

    public enum enumSplitOpposingAccountType
    {
        Debit,
        Credit,
        Other,
        CreditDebit,
        CreditCredit,
        CreditOther
    }

    public enum enumAccountingSchemePositionType
    {
    }

    public enum enumCurrencyRateType
    {
    }

    public enum enumFKSplitPaymentType
    {
    }

    public enum enumKSeFInvoiceStatus
    {
    }

    public enum enumOssDeliveryKind
    {
    }

    public enum enumRecordDecsriptionKind
    {
    }

    public enum enumSplitType
    {
    }

    public enum enumTransactionInterestType
    {
    }

    public enum enumTransactionVisibility
    {
    }

    public enum enumVatRegisterPeriodType
    {
    }

    public enum enumVatRegisterTypeABCD
    {
    }
}

namespace PrilaDex.WebAPI.Interface.Enums.FKConfigurator
{
    /// <summary>Dictionary of the FK configurator; the number goes to SQL. The names that the module's versions give one dictionary share its value.</summary>
    public enum DictionaryType
    {
        Company = 1,
        Position = 1,
        ContractorType = 2,
        ContractorsKind = 2,
        Department = 3,
        Departments = 3,
        Product = 4,
        Products = 4,
        ProductType = 5,
        ProductKind = 5,
        CostType = 6,
        ProductCostType = 6,
        Analytic1 = 101, Additional1 = 101,
        Analytic2 = 102, Additional2 = 102,
        Analytic3 = 103, Additional3 = 103,
        Analytic4 = 104, Additional4 = 104,
        Analytic5 = 105, Additional5 = 105,
        Analytic6 = 106, Additional6 = 106,
        Analytic7 = 107, Additional7 = 107,
        Analytic8 = 108, Additional8 = 108,
        Analytic9 = 109, Additional9 = 109,
        Analytic10 = 110, Additional10 = 110,
        Analytic11 = 111, Additional11 = 111,
        Analytic12 = 112, Additional12 = 112,
        Analytic13 = 113, Additional13 = 113,
        Analytic14 = 114, Additional14 = 114,
        Analytic15 = 115, Additional15 = 115,
        Analytic16 = 116, Additional16 = 116,
        Analytic17 = 117, Additional17 = 117,
        Analytic18 = 118, Additional18 = 118,
        Analytic19 = 119, Additional19 = 119,
        Analytic20 = 120, Additional20 = 120
    }

    /// <summary>Work mode of an additional dictionary (2025: Mapped/Central/Global/Declared, 2026.2: Fill...); stored in the settings.</summary>
    public enum DictionaryWorkMode
    {
        Mapped = 1,
        FillAccount = 1,
        Central = 2,
        FillAccountAndDimensions = 2,
        Global = 3,
        FillDimensions = 3,
        Declared = 4,
        FillDimensionsByValue = 4
    }

    /// <summary>Side of a record in an accounting scheme; stored in the settings, the order matters (sorting).</summary>
    public enum SettingSide
    {
        Debit = 0,
        Credit = 1
    }

    /// <summary>Kind of a scheme record's amount (2025: Contractor/GrossValue/VatValue, 2026.2: Net/Gross/Vat); stored in the settings, the order matters (sorting).</summary>
    public enum SettingKind
    {
        Contractor = 1,
        Net = 1,
        GrossValue = 2,
        Gross = 2,
        VatValue = 3,
        Vat = 3
    }

    /// <summary>Parallel record mode of a scheme (2025 and 2026.2 name the same modes differently); stored in the settings.</summary>
    public enum ParallelWriteMode
    {
        NotPass = 1,
        ValSpecial = 1,
        OnlyPass = 2,
        EuroVATSpecial = 2,
        PurchaseVat = 3,
        AmountVATSpecial = 3,
        SalesVat = 4,
        Debt7 = 4
    }

    /// <summary>Date that sets the period of a document or VAT register; stored in the settings.</summary>
    public enum SettingPeriodType
    {
        IssueDate = 0,
        DocumentDate = 1,
        OperationDate = 2,
        ReceiptDate = 3
    }
}

namespace PrilaDex.WebAPI.Interface.ViewModels
{
    /// <summary>A page of a list.</summary>
    public class Page<T>
    {
        public List<T> Data { get; set; }

        public int PageNumber { get; set; }

        public int LimitPerPage { get; set; }

        public enumOrderByType OrderBy { get; set; }

        public int TotalItems { get; set; }

        public string NextPage { get; set; }

        public string PreviousPage { get; set; }
    }
}

namespace PrilaDex.WebAPI.Interface.FKF.Common.ViewModels
{
    /// <summary>An FK account: synthetic and analytic positions.</summary>
    public class Account
    {
        public int Synthetic { get; set; }

        public int Analytic1 { get; set; }

        public int Analytic2 { get; set; }

        public int Analytic3 { get; set; }

        public int Analytic4 { get; set; }

        public int Analytic5 { get; set; }
    }

    /// <summary>An FK marker.</summary>
    public class Marker
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>An FK fiscal year.</summary>
    public class Year
    {
        public int Id { get; set; }
    }
}
