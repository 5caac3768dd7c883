/*
 * Validates a DocumentIssue by checking its year, bank accounts, currency table, features, record
 * dimension splits, OSS countries and document type against data adapters. Validate is the single
 * entry point and runs these checks in a fixed order. A missing year or an unmatched bank account
 * throws at once. Every other failure is recorded through the inherited NotFound and CustomError
 * helpers, so several problems can be collected in one pass. At the end, any recorded error is
 * raised as a single ModelStateIsInvalidException.
 */
using System.Collections.Generic;
using System.Linq;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom;
using PrilaDex.WebAPI.Module.FKF.Common.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters;
using System;
using PrilaDex.WebAPI.Module.FKF.Documents.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services
{
    /// <summary>
    /// Validate returns nothing on success; callers learn of every failure only through the
    /// exceptions it throws.
    /// </summary>
    public class DocumentIssueValidationService : FKValidationService, Lorvomex.WebApi.Domain.Interfaces.IValidationThatThrowsException<DocumentIssue>
    {
        /// <summary>
        /// Each adapter is reached through .Value, so it is created only when a check first needs
        /// it, and adapters that an early failure skips are never built.
        /// </summary>
        private readonly Lazy<FeatureDataAdapter> _featureDataAdapter;
        private readonly Lazy<DocumentTypeDataAdapter> _documentTypeDataAdapter;
        private readonly Lazy<CurrencyTableDataAdapter> _currencyTableDataAdapter;
        private readonly Lazy<YearDataAdapter> _yearDataAdapter;
        private readonly Lazy<IsExistDataAdapter> _isExistDataAdapter;

        private readonly IDocumentTypeMapper _documentTypeMapper;

        public DocumentIssueValidationService(
            Lazy<FeatureDataAdapter> featureDataAdapter,
            Lazy<DocumentTypeDataAdapter> documentTypeDataAdapter,
            Lazy<CurrencyTableDataAdapter> currencyTableDataAdapter,
            Lazy<YearDataAdapter> yearDataAdapter,
            Lazy<IsExistDataAdapter> isExistDataAdapter,
            IDocumentTypeMapper documentTypeMapper
            )
        {
            _featureDataAdapter = featureDataAdapter;
            _documentTypeDataAdapter = documentTypeDataAdapter;
            _currencyTableDataAdapter = currencyTableDataAdapter;
            _yearDataAdapter = yearDataAdapter;
            _isExistDataAdapter = isExistDataAdapter;

            _documentTypeMapper = documentTypeMapper;
        }
        
        public void Validate(DocumentIssue documentIssue)
        {
            // The year is checked first and throws at once, since the feature and document type
            // lookups below are all scoped by YearId.
            ValidateYearId(documentIssue.YearId);

            // Collects the distinct non-null bank account ids, so transactions with ids 5, null,
            // 5, 7 give [5, 7]. A null Transactions list gives null, which ValidateBankAccounts
            // treats as nothing to check.
            var bankAccountIds = documentIssue
                .Transactions?
                .Where(x => x.BankAccountId.HasValue)
                .Select(x => x.BankAccountId)
                .Distinct()
                .ToList();

            ValidateBankAccounts(documentIssue.ContractorPosition, bankAccountIds);
            ValidateCurrency(documentIssue.Currency, documentIssue.CurrencyRateTableId);
            ValidateFeatures(documentIssue.Features, documentIssue.YearId);
            ValidateRecordsFeatures(documentIssue.Records, documentIssue.YearId);
            ValidateRecordsDimensionSplits(documentIssue.Records);
            ValidateVatRegisters(documentIssue.VatRegisters);

            // The type is looked up by code within the issue's year; a null mapped result is
            // reported below as NotFound on TypeCode.
            var documentType = this._documentTypeDataAdapter.Value.GetObject(documentIssue.TypeCode, documentIssue.YearId);
            var documentTypeVM = this._documentTypeMapper.Map(documentType);

            if (documentTypeVM == null)
            {
                NotFound(nameof(documentIssue.TypeCode));
            }
            else if (documentTypeVM.Character != (enumFKDocumentCharacter.PZ) && documentTypeVM.Character != (enumFKDocumentCharacter.ZZ)
                && documentTypeVM.Character != (enumFKDocumentCharacter.ZZWNT) && documentTypeVM.Character != (enumFKDocumentCharacter.ZK)
                && documentIssue.IsSmeProcedure)
            {
                // The SME procedure flag is accepted only for the PZ, ZZ, ZZWNT and ZK characters,
                // so any other character with the flag set is an error.
                CustomError(nameof(documentIssue.TypeCode),
                "Dla dokumentu: '" + documentIssue.TypeCode + "', pole IsSmeProcedure nie może być zaznaczone.");
            }
            // The null-conditional checks skip this block when the type was not found. For PZ, ZZ
            // and ZZWNT with the SME flag, VAT registers must be present and every rate must be
            // "NP". An empty list passes because Any finds nothing, while a null list fails. ZK is
            // outside this group, so it may carry the flag with no rate rule.
            if (documentTypeVM?.Character == (enumFKDocumentCharacter.PZ) || documentTypeVM?.Character == (enumFKDocumentCharacter.ZZ)
                || documentTypeVM?.Character == (enumFKDocumentCharacter.ZZWNT))
            {
                if (documentIssue.IsSmeProcedure)
                {
                    if (documentIssue.VatRegisters == null || documentIssue.VatRegisters.Any(x => x.VatRate != "NP"))
                    {
                        CustomError(nameof(documentIssue.TypeCode),
                    "Dla dokumentu: '" + documentIssue.TypeCode + "' i zaznaczonym polu IsSmeProcedure, stawki VAT muszą być NP.");
                    }
                }
            }

            // All errors recorded by the checks above surface here as one exception, so the caller
            // sees them together.
            if (!ModelState.IsValid)
            {
                throw new ModelStateIsInvalidException(ModelState);
            }
        }

        /// <summary>
        /// The OSS delivery and shipping countries are checked only when given, and a result of
        /// zero or less means the code is not an active EU country. Each error is keyed by the
        /// register's index and the field, so two bad registers give two separate entries.
        /// </summary>
        private void ValidateVatRegisters(List<DocumentVatRegisterIssue> registers)
        {
            if (registers == null)
            {
                return;
            }

            for (var i = 0; i < registers.Count; i++)
            {
                var reg = registers[i];
                if (!string.IsNullOrEmpty(reg.OssDeliveryCountry) && _isExistDataAdapter.Value.IsActiveCountryExistInEU(reg.OssDeliveryCountry) <= 0)
                {
                    var message = $"Kraj dostawy [{reg.OssDeliveryCountry}] nie jest aktywnym krajem należącym do UE.";
                    CustomError(FullKey(nameof(DocumentIssue.VatRegisters) + $"[{i}]", nameof(DocumentVatRegisterIssue.OssDeliveryCountry)), message);
                }

                if (!string.IsNullOrEmpty(reg.OssShippingCountry) && _isExistDataAdapter.Value.IsActiveCountryExistInEU(reg.OssShippingCountry) <= 0)
                {
                    CustomError(FullKey(nameof(DocumentIssue.VatRegisters) + $"[{i}]", nameof(DocumentVatRegisterIssue.OssShippingCountry)),
                            $"Kraj wysyłki [{reg.OssShippingCountry}] nie jest aktywnym krajem należącym do UE.");
                }
            }
        }

        /// <summary>
        /// For each record with at least one split, the SplitValue total must equal ValuePLN
        /// exactly. For example, splits of 60 and 40 on a ValuePLN of 100 pass, while 60 and 30
        /// fail. Records with null or empty splits are skipped.
        /// </summary>
        private void ValidateRecordsDimensionSplits(List<DocumentRecordIssue> records)
        {
            for (var i = 0; i < records.Count; i++)
            {
                if (records[i].DimensionSplits != null && records[i].DimensionSplits.Count > 0)
                {
                    var sumSplitValues = records[i].DimensionSplits.Sum(x => x.SplitValue);
                    if (sumSplitValues != records[i].ValuePLN)
                    {
                        CustomError(FullKey(
                            nameof(DocumentIssue.Records) + $"[{i}]",
                            nameof(DocumentRecordIssue.DimensionSplits)),
                            "Suma pól SplitValue musi się równać wartości pola ValuePLN."
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Every feature id of every record is checked against the issue's year, and only a
        /// negative adapter result is reported. Each error is keyed by both the record and feature
        /// indexes, and records whose Features is null are skipped.
        /// </summary>
        private void ValidateRecordsFeatures(List<DocumentRecordIssue> records, int yearId)
        {
            for (var i = 0; i < records.Count; i++)
            {
                if (records[i].Features != null)
                {
                    for (var j = 0; j < records[i].Features.Count; j++)
                    {
                        if (_featureDataAdapter.Value.IsDocumentRecordFeatureExist(records[i].Features[j], yearId, false) < 0)
                        {
                            NotFound(
                                FullKey(
                                    nameof(DocumentIssue.Records) + $"[{i}]",
                                    nameof(DocumentRecordIssue.Features) + $"[{j}]"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null list means no document features were sent, so there is nothing to check.
        /// </summary>
        private void ValidateFeatures(List<int> features, int yearId)
        {
            if (features == null)
            {
                return;
            }
            for (var i = 0; i < features.Count; i++)
            {
                if (_featureDataAdapter.Value.IsDocumentFeatureExist(features[i], yearId, false) < 0)
                {
                    NotFound(nameof(DocumentIssue.Features) + $"[{i}]");
                }
            }
        }

        /// <summary>
        /// The table lookup runs only when a currency code is given and the table id is positive.
        /// For example, a null or 0 id skips the check even when a currency is set.
        /// </summary>
        private void ValidateCurrency(string currency, int? currencyRateTableId)
        {
            if (!string.IsNullOrWhiteSpace(currency) && currencyRateTableId.HasValue && currencyRateTableId.Value > 0)
            {
                if (_currencyTableDataAdapter.Value.IsExist(currencyRateTableId.Value, currency) < 0)
                {
                    NotFound(nameof(DocumentIssue.CurrencyRateTableId));
                }
            }
        }

        /// <summary>
        /// The check is skipped when there is no contractor position or no ids. The first account
        /// not found for the position throws, so later accounts are not checked. Calling .Value is
        /// sound here because Validate passes only ids that have values.
        /// </summary>
        private void ValidateBankAccounts(int? contractorPositionId, List<int?> bankAccounts)
        {
            if (contractorPositionId == null || bankAccounts == null || !bankAccounts.Any())
            {
                return;
            }

            foreach (var bankAccountId in bankAccounts)
            {
                if (_isExistDataAdapter.Value.IsBankAccountExistByPosition(bankAccountId.Value, contractorPositionId.Value) <= 0)
                {
                    throw new BankAccountForPositionNotFoundException(bankAccountId.Value, contractorPositionId.Value);
                }
            }
        }

        /// <summary>
        /// Only a negative result counts as a missing year; zero or more passes.
        /// </summary>
        private void ValidateYearId(int yearId)
        {
            if (_yearDataAdapter.Value.IsExist(yearId) < 0)
            {
                throw new YearNotFoundException(yearId);
            }
        }
    }
}
