/*
 * Converts sale-document and purchase-document issue requests into the single CustomDocumentIssue
 * shape by registering AutoMapper maps. Each top-level map copies header fields member by member,
 * turns null child collections into empty lists, and leaves value, balance, currency-tax and
 * relation members untouched. The child collections are converted item by item through the item
 * maps registered after each top-level map, one per record, settlement, transaction and VAT
 * register type for each source kind. All maps belong to one profile, so they become usable
 * together once the profile is added to a mapper configuration, and their order inside the
 * constructor does not matter.
 */
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1;
using AutoMapper;
using System;
using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Detail.Accustom;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Validate.Custom;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.ResponseQuery.Accustom;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Profiles.V2026_1
{
    /// <summary>
    /// Holds no state of its own; what it contributes is the set of maps the base Profile collects
    /// while it is constructed.
    /// </summary>
    public class CustomDocumentIssueProfile
    : Profile
    {
        /// <summary>
        /// AutoMapper runs this constructor when the configuration is built, not on each mapping
        /// call, so the code here only registers maps and any error in it surfaces when the
        /// configuration is built.
        /// </summary>
        public CustomDocumentIssueProfile()
        {
            // For Records, Settlements, Transactions, VatRegisters and Features, a null source
            // becomes an empty list. For example, a sale request sent without Records yields a
            // CustomDocumentIssue whose Records is an empty collection rather than null. Members
            // marked Ignore, such as Value, ValuePLN, OpeningBalance, eArchiveId, CurrencyVAT and
            // Relations, are never written by this map and keep whatever the destination holds
            // after construction. Ignore also keeps configuration validation from reporting them
            // as unmapped.
            this.CreateMap<SaleDocumentIssue, CustomDocumentIssue>()

                #region Header
                .ForMember(d => d.DocumentNumber, cfg => cfg.MapFrom(s => s.DocumentNumber))
                .ForMember(d => d.YearId, cfg => cfg.MapFrom(s => s.YearId))
                .ForMember(d => d.TypeCode, cfg => cfg.MapFrom(s => s.TypeCode))
                .ForMember(d => d.Content, cfg => cfg.MapFrom(s => s.Content))
                .ForMember(d => d.IssueDate, cfg => cfg.MapFrom(s => s.IssueDate))
                .ForMember(d => d.DocumentDate, cfg => cfg.MapFrom(s => s.DocumentDate))
                .ForMember(d => d.PeriodDate, cfg => cfg.MapFrom(s => s.PeriodDate))
                .ForMember(d => d.OperationDate, cfg => cfg.MapFrom(s => s.OperationDate))
                .ForMember(d => d.ReceiptDate, cfg => cfg.MapFrom(s => s.ReceiptDate))
                .ForMember(d => d.Currency, cfg => cfg.MapFrom(s => s.Currency))
                .ForMember(d => d.JPK_V7Attributes, cfg => cfg.MapFrom(s => s.JPK_V7Attributes))
                .ForMember(d => d.Records, cfg => cfg.MapFrom(s => s.Records ?? new List<Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentRecordIssue>()))
                .ForMember(d => d.Settlements, cfg => cfg.MapFrom(s => s.Settlements ?? new List<Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentSettlementIssue>()))
                .ForMember(d => d.Transactions, cfg => cfg.MapFrom(s => s.Transactions ?? new List<Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentTransactionIssue>()))
                .ForMember(d => d.VatRegisters, cfg => cfg.MapFrom(s => s.VatRegisters ?? new List<Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentVatRegisterIssue>()))
                .ForMember(d => d.Features, cfg => cfg.MapFrom(s => s.Features ?? new List<int>()))
                .ForMember(d => d.IsSmeProcedure, cfg => cfg.MapFrom(s => s.IsSmeProcedure))
                .ForMember(d => d.ContractorPosition, cfg => cfg.MapFrom(s => s.ContractorPosition))
                .ForMember(d => d.CurrencyRate, cfg => cfg.MapFrom(s => s.CurrencyRate))
                .ForMember(d => d.CurrencyRateTableId, cfg => cfg.MapFrom(s => s.CurrencyRateTableId))
                .ForMember(d => d.CurrencyRateType, cfg => cfg.MapFrom(s => s.CurrencyRateType))
                .ForMember(d => d.Marker, cfg => cfg.MapFrom(s => s.Marker))
                .ForMember(d => d.SplitPaymentType, cfg => cfg.MapFrom(s => s.SplitPaymentType))
                .ForMember(d => d.ClearanceDate, cfg => cfg.Ignore())
                .ForMember(d => d.Value, cfg => cfg.Ignore())
                .ForMember(d => d.ValuePLN, cfg => cfg.Ignore())
                .ForMember(d => d.ValueParallel, cfg => cfg.Ignore())
                .ForMember(d => d.ValueOffVatRegistry, cfg => cfg.Ignore())
                .ForMember(d => d.OpeningBalance, cfg => cfg.Ignore())
                .ForMember(d => d.RecordsBalance, cfg => cfg.Ignore())
                .ForMember(d => d.eArchiveId, cfg => cfg.Ignore())
                .ForMember(d => d.NumberKSeF, cfg => cfg.MapFrom(s => s.NumberKSeF))
                .ForMember(d => d.IssueDateKSeF, cfg => cfg.MapFrom(s => s.IssueDateKSeF))
                #endregion
                #region Currency
                .ForMember(d => d.CurrencyVAT, cfg => cfg.Ignore())
                .ForMember(d => d.CurrencyCIT_PIT, cfg => cfg.Ignore())
                #endregion
                #region Relations
                .ForMember(d => d.Relations, cfg => cfg.Ignore())
                #endregion
                ;

            // Converts each sale record into the custom record type when the Records list above is
            // mapped. With no member rules, AutoMapper pairs members by matching names, so a
            // custom-record member with no same-named sale member is left unset.
            this.CreateMap<Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentRecordIssue, Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentRecordIssue>();
            // Converts sale settlement items by name matching; without an item map between these
            // two different types, mapping the Settlements list would throw.
            this.CreateMap<Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentSettlementIssue, Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentSettlementIssue>();
            // Converts sale transaction items by name matching for the Transactions list.
            this.CreateMap<Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentTransactionIssue, Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentTransactionIssue>();
            // Converts sale VAT register items by name matching for the VatRegisters list.
            this.CreateMap<Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentVatRegisterIssue, Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentVatRegisterIssue>();

            // Mirrors the sale map above, with one addition: BuyerOrSellerContractorPosition is
            // copied explicitly here, whereas the sale map leaves that member to AutoMapper's name
            // matching. Null collections again become empty lists, here of the purchase item
            // types, and the same value, balance, currency and relation members are ignored.
            this.CreateMap<PurchaseDocumentIssue, CustomDocumentIssue>()

                #region Header
                .ForMember(d => d.DocumentNumber, cfg => cfg.MapFrom(s => s.DocumentNumber))
                .ForMember(d => d.YearId, cfg => cfg.MapFrom(s => s.YearId))
                .ForMember(d => d.TypeCode, cfg => cfg.MapFrom(s => s.TypeCode))
                .ForMember(d => d.Content, cfg => cfg.MapFrom(s => s.Content))
                .ForMember(d => d.IssueDate, cfg => cfg.MapFrom(s => s.IssueDate))
                .ForMember(d => d.DocumentDate, cfg => cfg.MapFrom(s => s.DocumentDate))
                .ForMember(d => d.PeriodDate, cfg => cfg.MapFrom(s => s.PeriodDate))
                .ForMember(d => d.OperationDate, cfg => cfg.MapFrom(s => s.OperationDate))
                .ForMember(d => d.ReceiptDate, cfg => cfg.MapFrom(s => s.ReceiptDate))
                .ForMember(d => d.Currency, cfg => cfg.MapFrom(s => s.Currency))
                .ForMember(d => d.JPK_V7Attributes, cfg => cfg.MapFrom(s => s.JPK_V7Attributes))
                .ForMember(d => d.Records, cfg => cfg.MapFrom(s => s.Records ?? new List<Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentRecordIssue>()))
                .ForMember(d => d.Settlements, cfg => cfg.MapFrom(s => s.Settlements ?? new List<Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentSettlementIssue>()))
                .ForMember(d => d.Transactions, cfg => cfg.MapFrom(s => s.Transactions ?? new List<Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentTransactionIssue>()))
                .ForMember(d => d.VatRegisters, cfg => cfg.MapFrom(s => s.VatRegisters ?? new List<Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentVatRegisterIssue>()))
                .ForMember(d => d.Features, cfg => cfg.MapFrom(s => s.Features ?? new List<int>()))
                .ForMember(d => d.IsSmeProcedure, cfg => cfg.MapFrom(s => s.IsSmeProcedure))
                .ForMember(d => d.BuyerOrSellerContractorPosition, cfg => cfg.MapFrom(s => s.BuyerOrSellerContractorPosition))
                .ForMember(d => d.ContractorPosition, cfg => cfg.MapFrom(s => s.ContractorPosition))
                .ForMember(d => d.CurrencyRate, cfg => cfg.MapFrom(s => s.CurrencyRate))
                .ForMember(d => d.CurrencyRateTableId, cfg => cfg.MapFrom(s => s.CurrencyRateTableId))
                .ForMember(d => d.CurrencyRateType, cfg => cfg.MapFrom(s => s.CurrencyRateType))
                .ForMember(d => d.Marker, cfg => cfg.MapFrom(s => s.Marker))
                .ForMember(d => d.SplitPaymentType, cfg => cfg.MapFrom(s => s.SplitPaymentType))
                .ForMember(d => d.ClearanceDate, cfg => cfg.Ignore())
                .ForMember(d => d.Value, cfg => cfg.Ignore())
                .ForMember(d => d.ValuePLN, cfg => cfg.Ignore())
                .ForMember(d => d.ValueParallel, cfg => cfg.Ignore())
                .ForMember(d => d.ValueOffVatRegistry, cfg => cfg.Ignore())
                .ForMember(d => d.OpeningBalance, cfg => cfg.Ignore())
                .ForMember(d => d.RecordsBalance, cfg => cfg.Ignore())
                .ForMember(d => d.eArchiveId, cfg => cfg.Ignore())
                .ForMember(d => d.NumberKSeF, cfg => cfg.MapFrom(s => s.NumberKSeF))
                .ForMember(d => d.IssueDateKSeF, cfg => cfg.MapFrom(s => s.IssueDateKSeF))
                #endregion
                #region Currency
                .ForMember(d => d.CurrencyVAT, cfg => cfg.Ignore())
                .ForMember(d => d.CurrencyCIT_PIT, cfg => cfg.Ignore())
                #endregion
                #region Relations
                .ForMember(d => d.Relations, cfg => cfg.Ignore())
                #endregion
                ;

            // Purchase records reach the same custom record type as sale records, by name
            // matching. A member added to the custom record type is filled only when both item
            // sources carry a member of the same name.
            this.CreateMap<Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentRecordIssue, Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentRecordIssue>();
            // Converts purchase settlement items by name matching for the Settlements list.
            this.CreateMap<Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentSettlementIssue, Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentSettlementIssue>();
            // Converts purchase transaction items by name matching for the Transactions list.
            this.CreateMap<Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentTransactionIssue, Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentTransactionIssue>();
            // Converts purchase VAT register items by name matching for the VatRegisters list,
            // completing the item maps the purchase map relies on.
            this.CreateMap<Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentVatRegisterIssue, Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentVatRegisterIssue>();
        }
    }
}
