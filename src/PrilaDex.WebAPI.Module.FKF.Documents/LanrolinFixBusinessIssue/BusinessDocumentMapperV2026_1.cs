/*
 * Turns a BusinessDocumentIssueV2026_1 into a DocumentIssueV2026_1 by reusing the inherited
 * mapping and then adding the two KSeF fields. Map first calls the base Map with the same
 * arguments, which returns a custom DocumentIssue. It then copies that result's properties one by
 * one into a new DocumentIssueV2026_1. The constructor only passes its lazy dependencies on to the
 * base mapper.
 */
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Business;
using PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;
using PrilaDex.WebAPI.Module.FKF.Documents.Services.Mappers;
using System;
using Lorvomex.WebAPI.FK.Configurator.Utils;

namespace PrilaDex.WebAPI.Module.FKF.Documents.LanrolinFixBusinessIssue
{
    public class BusinessDocumentMapperV2026_1 : BusinessDocumentMapper
    {
        /// <summary>
        /// Passes both lazily created dependencies unchanged to the base mapper; this class keeps
        /// no state of its own.
        /// </summary>
        public BusinessDocumentMapperV2026_1(Lazy<FkSettingsDataAdapter> fkSettingsDataAdapter, Lazy<Repository> repository) : base(fkSettingsDataAdapter, repository)
        {
        }

        /// <summary>
        /// The parameter type is the derived issue class, so calls whose argument has the static
        /// type BusinessDocumentIssueV2026_1 resolve to this method and get the extended result
        /// type.
        /// </summary>
        public DocumentIssueV2026_1 Map(
            BusinessDocumentIssueV2026_1 documentIssue,
            enumFKDocumentCharacter character,
            BusinessObjectAccountingSchemeModel accSettings,
            BusinessObjectDocumentTypeModel dtSettings,
            int contractorPosition,
            int? featureId,
            int yearId)
        {
            // The extended object is passed as its base type, so the inherited logic does all the
            // standard mapping; the KSeF values are read from documentIssue afterwards, not from
            // this result.
            Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentIssue baseObject = base.Map(documentIssue, character, accSettings, dtSettings, contractorPosition, featureId, yearId);

            // Each property is copied by hand, so a property added to the custom DocumentIssue
            // later is not carried into this result unless it is also listed here.
            return new DocumentIssueV2026_1()
            {
                DocumentNumber = baseObject.DocumentNumber,
                YearId = baseObject.YearId,
                TypeCode = baseObject.TypeCode,
                Content = baseObject.Content,
                IssueDate = baseObject.IssueDate,
                DocumentDate = baseObject.DocumentDate,
                PeriodDate = baseObject.PeriodDate,
                OperationDate = baseObject.OperationDate,
                ReceiptDate = baseObject.ReceiptDate,
                ClearanceDate = baseObject.ClearanceDate,
                ContractorPosition = baseObject.ContractorPosition,
                Currency = baseObject.Currency,
                CurrencyRate = baseObject.CurrencyRate,
                CurrencyRateTableId = baseObject.CurrencyRateTableId,
                CurrencyRateType = baseObject.CurrencyRateType,
                Marker = baseObject.Marker,
                SplitPaymentType = baseObject.SplitPaymentType,
                JPK_V7Attributes = baseObject.JPK_V7Attributes,
                Value = baseObject.Value,
                ValuePLN = baseObject.ValuePLN,
                ValueParallel = baseObject.ValueParallel,
                ValueOffVatRegistry = baseObject.ValueOffVatRegistry,
                OpeningBalance = baseObject.OpeningBalance,
                RecordsBalance = baseObject.RecordsBalance,
                Records = baseObject.Records,
                Settlements = baseObject.Settlements,
                Transactions = baseObject.Transactions,
                VatRegisters = baseObject.VatRegisters,
                CurrencyVAT = baseObject.CurrencyVAT,
                CurrencyCIT_PIT = baseObject.CurrencyCIT_PIT,
                Relations = baseObject.Relations,
                Features = baseObject.Features,
                IsSmeProcedure = baseObject.IsSmeProcedure,
                IssueDateKSeF = documentIssue.IssueDateKSeF,
                NumberKSeF = documentIssue.NumberKSeF ,
            };
        }
    }
}
