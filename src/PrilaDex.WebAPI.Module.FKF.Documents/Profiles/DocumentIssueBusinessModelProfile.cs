/*
 * Registers AutoMapper maps that turn four kinds of document-issue requests (custom and
 * sale/purchase invoices in V2026_1, business documents in V2026_2) into the one
 * DocumentIssueBusinessModel used further on. The sale and purchase maps replace null request
 * collections with empty lists, copy currency, contractor and marker fields, and ignore computed
 * or import-only members. Alongside them, element maps convert sale and purchase records,
 * settlements, transactions and VAT registers into the Custom types of the same names. The
 * business-document map fills only header data and ignores every collection. AutoMapper reads
 * these maps when the profile is added to its configuration, so the order of the calls does not
 * matter.
 */
using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.SaleInvoice;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_2;
using PrilaDex.WebAPI.Module.FKF.Documents.BusinessModels;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Profiles
{
    /// <summary>
    /// Holding all four request shapes in one profile keeps every route into
    /// DocumentIssueBusinessModel in one place, so a new model member has to be mapped or ignored
    /// in each map below.
    /// </summary>
    public class DocumentIssueBusinessModelProfile : AutoMapper.Profile
    {
        public DocumentIssueBusinessModelProfile()
        {
            // No member options are set here, so AutoMapper fills each model member from the
            // request member that matches it by name or flattened path. Nothing is ignored and no
            // empty-list default is given.
            CreateMap<CustomDocumentIssueV2026_1Request, DocumentIssueBusinessModel>();
            // Each collection is mapped from `s.X ?? new List<...>()`, so a request that leaves
            // Records, Settlements, Transactions, VatRegisters or Features null gives an empty
            // list, not null. Ignored members keep whatever value the model object starts with.
            // Members not listed, such as NumberKSeF or JPK_V7Attributes, follow name matching.
            CreateMap<SaleDocumentIssueV2026_1Request, DocumentIssueBusinessModel>()
                .ForMember(d => d.Records, cfg => cfg.MapFrom(s => s.Records ?? new List<DocumentRecordIssue>()))
                .ForMember(d => d.Settlements, cfg => cfg.MapFrom(s => s.Settlements ?? new List<DocumentSettlementIssue>()))
                .ForMember(d => d.Transactions, cfg => cfg.MapFrom(s => s.Transactions ?? new List<DocumentTransactionIssue>()))
                .ForMember(d => d.VatRegisters, cfg => cfg.MapFrom(s => s.VatRegisters ?? new List<DocumentVatRegisterIssue>()))
                .ForMember(d => d.Features, cfg => cfg.MapFrom(s => s.Features ?? new List<int>()))
                .ForMember(d => d.ContractorPosition, cfg => cfg.MapFrom(s => s.ContractorPosition))
                .ForMember(d => d.CurrencyRate, cfg => cfg.MapFrom(s => s.CurrencyRate))
                .ForMember(d => d.CurrencyRateTableId, cfg => cfg.MapFrom(s => s.CurrencyRateTableId))
                .ForMember(d => d.CurrencyRateType, cfg => cfg.MapFrom(s => s.CurrencyRateType))
                .ForMember(d => d.Marker, cfg => cfg.MapFrom(s => s.Marker))
                .ForMember(d => d.SplitPaymentType, cfg => cfg.MapFrom(s => s.SplitPaymentType))
                // Ignored imports fields
                .ForMember(d => d.ClearanceDate, cfg => cfg.Ignore())
                .ForMember(d => d.Value, cfg => cfg.Ignore())
                .ForMember(d => d.ValuePLN, cfg => cfg.Ignore())
                .ForMember(d => d.ValueParallel, cfg => cfg.Ignore())
                .ForMember(d => d.ValueOffVatRegistry, cfg => cfg.Ignore())
                .ForMember(d => d.OpeningBalance, cfg => cfg.Ignore())
                .ForMember(d => d.RecordsBalance, cfg => cfg.Ignore())
                .ForMember(d => d.eArchiveId, cfg => cfg.Ignore())
                .ForMember(d => d.CurrencyVAT, cfg => cfg.Ignore())
                .ForMember(d => d.CurrencyCIT_PIT, cfg => cfg.Ignore())
                .ForMember(d => d.Relations, cfg => cfg.Ignore());

            // If the model's Records collection holds the Custom record type, AutoMapper looks up
            // this map for each sale record it copies. That holds for the three element maps below
            // as well.
            CreateMap<DocumentRecordIssue, PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentRecordIssue>();
            // Maps each sale settlement into the Custom settlement type, matching members by name.
            CreateMap<DocumentSettlementIssue, PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentSettlementIssue>();
            // Maps each sale transaction into the Custom transaction type, matching members by
            // name.
            CreateMap<DocumentTransactionIssue, PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentTransactionIssue>();
            // Maps each sale VAT register entry into the Custom VAT register type, matching
            // members by name.
            CreateMap<DocumentVatRegisterIssue, PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentVatRegisterIssue>();

            // The same configuration as the sale map, but the fallback empty lists use the
            // PurchaseInvoice element types. A change to one of these two maps, such as a new
            // ignored member, has to be made in the other as well, or the two request kinds will
            // fill the model differently.
            CreateMap<PurchaseDocumentIssueV2026_1Request, DocumentIssueBusinessModel>()
                .ForMember(d => d.Records, cfg => cfg.MapFrom(s => s.Records ?? new List<PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentRecordIssue>()))
                .ForMember(d => d.Settlements, cfg => cfg.MapFrom(s => s.Settlements ?? new List<PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentSettlementIssue>()))
                .ForMember(d => d.Transactions, cfg => cfg.MapFrom(s => s.Transactions ?? new List<PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentTransactionIssue>()))
                .ForMember(d => d.VatRegisters, cfg => cfg.MapFrom(s => s.VatRegisters ?? new List<PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentVatRegisterIssue>()))
                .ForMember(d => d.Features, cfg => cfg.MapFrom(s => s.Features ?? new List<int>()))
                .ForMember(d => d.ContractorPosition, cfg => cfg.MapFrom(s => s.ContractorPosition))
                .ForMember(d => d.CurrencyRate, cfg => cfg.MapFrom(s => s.CurrencyRate))
                .ForMember(d => d.CurrencyRateTableId, cfg => cfg.MapFrom(s => s.CurrencyRateTableId))
                .ForMember(d => d.CurrencyRateType, cfg => cfg.MapFrom(s => s.CurrencyRateType))
                .ForMember(d => d.Marker, cfg => cfg.MapFrom(s => s.Marker))
                .ForMember(d => d.SplitPaymentType, cfg => cfg.MapFrom(s => s.SplitPaymentType))
                // Ignored imports fields
                .ForMember(d => d.ClearanceDate, cfg => cfg.Ignore())
                .ForMember(d => d.Value, cfg => cfg.Ignore())
                .ForMember(d => d.ValuePLN, cfg => cfg.Ignore())
                .ForMember(d => d.ValueParallel, cfg => cfg.Ignore())
                .ForMember(d => d.ValueOffVatRegistry, cfg => cfg.Ignore())
                .ForMember(d => d.OpeningBalance, cfg => cfg.Ignore())
                .ForMember(d => d.RecordsBalance, cfg => cfg.Ignore())
                .ForMember(d => d.eArchiveId, cfg => cfg.Ignore())
                .ForMember(d => d.CurrencyVAT, cfg => cfg.Ignore())
                .ForMember(d => d.CurrencyCIT_PIT, cfg => cfg.Ignore())
                .ForMember(d => d.Relations, cfg => cfg.Ignore());

            // Purchase records need their own map even though they share a simple name with the
            // sale types, because they are a different type from another namespace.
            CreateMap<PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentRecordIssue, PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentRecordIssue>();
            // Maps each purchase settlement into the Custom settlement type, matching members by
            // name.
            CreateMap<PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentSettlementIssue, PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentSettlementIssue>();
            // Maps each purchase transaction into the Custom transaction type, matching members by
            // name.
            CreateMap<PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentTransactionIssue, PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentTransactionIssue>();
            // Maps each purchase VAT register entry into the Custom VAT register type, matching
            // members by name.
            CreateMap<PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentVatRegisterIssue, PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentVatRegisterIssue>();

            // The model's Content is taken from the request's Description. All collections,
            // Features, IsSmeProcedure, YearId, TypeCode and PeriodDate are ignored, so whatever
            // the model starts with is kept and the request cannot set them. NumberKSeF,
            // IssueDateKSeF and JPK_V7Attributes are ignored here, while the sale and purchase
            // maps fill them by name. CurrencyRate and ContractorPosition are not listed, so they
            // come by name matching.
            CreateMap<BusinessDocumentIssueV2026_2Request, DocumentIssueBusinessModel>()
                .ForMember(d => d.Content, cfg => cfg.MapFrom(s => s.Description))
                // Ignored missing fields from BusinessDocumentIssueV2026_2Request
                .ForMember(d => d.ClearanceDate, cfg => cfg.Ignore())
                .ForMember(d => d.CurrencyRateTableId, cfg => cfg.Ignore())
                .ForMember(d => d.CurrencyRateType, cfg => cfg.Ignore())
                .ForMember(d => d.Marker, cfg => cfg.MapFrom(s => s.Marker))
                .ForMember(d => d.SplitPaymentType, cfg => cfg.MapFrom(s => s.SplitPaymentType))
                .ForMember(d => d.JPK_V7Attributes, cfg => cfg.Ignore())
                .ForMember(d => d.Value, cfg => cfg.Ignore())
                .ForMember(d => d.ValuePLN, cfg => cfg.Ignore())
                .ForMember(d => d.ValueParallel, cfg => cfg.Ignore())
                .ForMember(d => d.ValueOffVatRegistry, cfg => cfg.Ignore())
                .ForMember(d => d.OpeningBalance, cfg => cfg.Ignore())
                .ForMember(d => d.RecordsBalance, cfg => cfg.Ignore())
                .ForMember(d => d.eArchiveId, cfg => cfg.Ignore())
                .ForMember(d => d.NumberKSeF, cfg => cfg.Ignore())
                .ForMember(d => d.IssueDateKSeF, cfg => cfg.Ignore())
                // Ignored collections
                .ForMember(d => d.Records, cfg => cfg.Ignore())
                .ForMember(d => d.Settlements, cfg => cfg.Ignore())
                .ForMember(d => d.Transactions, cfg => cfg.Ignore())
                .ForMember(d => d.VatRegisters, cfg => cfg.Ignore())
                .ForMember(d => d.CurrencyVAT, cfg => cfg.Ignore())
                .ForMember(d => d.CurrencyCIT_PIT, cfg => cfg.Ignore())
                .ForMember(d => d.Relations, cfg => cfg.Ignore())
                // Internal settings.
                .ForMember(d => d.Features, cfg => cfg.Ignore())
                .ForMember(d => d.IsSmeProcedure, cfg => cfg.Ignore())
                .ForMember(d => d.YearId, cfg => cfg.Ignore())
                .ForMember(d => d.TypeCode, cfg => cfg.Ignore())
                .ForMember(d => d.PeriodDate, cfg => cfg.Ignore());
        }
    }
}
