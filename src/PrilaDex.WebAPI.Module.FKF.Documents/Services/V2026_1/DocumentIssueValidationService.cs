/*
 * Checks a mapped document-issue model against stored data before it is accepted. Validate runs
 * the checks in a fixed order: year first, then bank accounts, currency table, document and record
 * features, dimension splits, VAT register countries, and finally the rules tied to the document
 * type's character. The year and bank-account checks throw at once. The other checks call NotFound
 * or CustomError and keep going, so one request can collect several errors. At the end, an invalid
 * ModelState is thrown as a single ModelStateIsInvalidException.
 */
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom;
using PrilaDex.WebAPI.Module.FKF.Common.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.BusinessModels;
using PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1;
using Lorvomex.WebApi.Domain.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services.V2026_1;

public class DocumentIssueValidationService : FKValidationService, IValidationThatThrowsException<DocumentIssueBusinessModel>
{
    /// <summary>
    /// The adapters are wrapped in Lazy, so each one is built on first use of Value. If the year
    /// check throws, for example, none of the other adapters is ever created.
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
        IDocumentTypeMapper documentTypeMapper)
    {
        _featureDataAdapter = featureDataAdapter;
        _documentTypeDataAdapter = documentTypeDataAdapter;
        _currencyTableDataAdapter = currencyTableDataAdapter;
        _yearDataAdapter = yearDataAdapter;
        _isExistDataAdapter = isExistDataAdapter;
        _documentTypeMapper = documentTypeMapper;
    }

    public void Validate(DocumentIssueBusinessModel documentIssue)
    {
        // This runs first, so a missing year stops everything before the YearId is used in the
        // feature and document-type lookups.
        ValidateYearId(documentIssue.YearId);

        // Null when Transactions is null. Otherwise it holds the distinct non-null account ids:
        // transactions with accounts 5, 5, null and 7 give [5, 7].
        List<int?> bankAccounts = documentIssue.Transactions?
            .Where(x => x.BankAccountId.HasValue)
            .Select(x => x.BankAccountId)
            .Distinct()
            .ToList();

        ValidateBankAccounts(documentIssue.ContractorPosition, bankAccounts);

        ValidateCurrency(documentIssue.Currency, documentIssue.CurrencyRateTableId);

        ValidateFeatures(documentIssue.Features, documentIssue.YearId);

        ValidateRecordsFeatures(documentIssue.Records, documentIssue.YearId);

        ValidateRecordsDimensionSplits(documentIssue.Records);

        ValidateVatRegisters(documentIssue.VatRegisters);

        // The document type is looked up by TypeCode within the given year, then mapped. A null
        // result means no usable type was found.
        var documentTypeModel = _documentTypeDataAdapter.Value.GetObject(documentIssue.TypeCode, documentIssue.YearId);
        var documentType = _documentTypeMapper.Map(documentTypeModel);

        if (documentType is null)
        {
            NotFound(nameof(DocumentIssueBusinessModel.TypeCode));
        }
        else
        {
            // The SME flag is allowed only for the four characters listed here. On any other
            // character, a document with IsSmeProcedure set gets an error on TypeCode.
            if (documentType.Character != enumFKDocumentCharacter.dcFeePaid &&
                documentType.Character != enumFKDocumentCharacter.dcInvoiceReceived &&
                documentType.Character != enumFKDocumentCharacter.dcInvoiceReceivedKPiR &&
                documentType.Character != enumFKDocumentCharacter.dcFeeReceived &&
                documentIssue.IsSmeProcedure)
            {
                CustomError(nameof(DocumentIssueBusinessModel.TypeCode),
                    $"Dla dokumentu: '{documentIssue.TypeCode}', pole {nameof(DocumentIssueBusinessModel.IsSmeProcedure)} nie może być zaznaczone.");
            }

            // FeeReceived is left out of this check, so it accepts the SME flag with any VAT
            // rates. For the three listed characters, a null register list fails. A register with
            // a rate other than "NP" also fails. An empty list passes, because Any returns false
            // on it.
            if (documentType.Character == enumFKDocumentCharacter.dcFeePaid ||
                documentType.Character == enumFKDocumentCharacter.dcInvoiceReceived ||
                documentType.Character == enumFKDocumentCharacter.dcInvoiceReceivedKPiR)
            {
                if (documentIssue.IsSmeProcedure)
                {
                    if (documentIssue.VatRegisters == null ||
                        documentIssue.VatRegisters.Any(x => x.VatRate != "NP"))
                    {
                        CustomError(
                            nameof(DocumentIssueBusinessModel.TypeCode),
                            $"Dla dokumentu: '{documentIssue.TypeCode}' i zaznaczonym polu {nameof(DocumentIssueBusinessModel.IsSmeProcedure)}, stawki VAT muszą być NP."
                        );
                    }
                }
            }
        }

        // This is the single point where the errors collected above turn into an exception.
        // Validate returns normally only when no check added an error.
        if (!ModelState.IsValid)
        {
            throw new ModelStateIsInvalidException(ModelState);
        }
    }

    private void ValidateVatRegisters(List<DocumentVatRegisterIssue> registers)
    {
        // A null register list is skipped here. The SME rule in Validate checks it separately.
        if (registers == null)
        {
            return;
        }

        for (int i = 0; i < registers.Count; i++)
        {
            var register = registers[i];

            // Countries are checked only when filled in. A result of zero or less counts as not an
            // active EU country. The error key combines the register index, such as
            // VatRegisters[2], with the field name.
            if (!string.IsNullOrEmpty(register.OssDeliveryCountry) &&
                _isExistDataAdapter.Value.IsActiveCountryExistInEU(register.OssDeliveryCountry) <= 0)
            {
                var msg = $"Kraj dostawy [{register.OssDeliveryCountry}] nie jest aktywnym krajem należącym do UE.";

                CustomError(
                    FullKey(
                        $"{nameof(DocumentIssueBusinessModel.VatRegisters)}[{i}]",
                        nameof(DocumentVatRegisterIssue.OssDeliveryCountry)),
                    msg
                );
            }

            if (!string.IsNullOrEmpty(register.OssShippingCountry) &&
                _isExistDataAdapter.Value.IsActiveCountryExistInEU(register.OssShippingCountry) <= 0)
            {
                var msg = $"Kraj wysyłki [{register.OssShippingCountry}] nie jest aktywnym krajem należącym do UE.";

                CustomError(
                    FullKey(
                        $"{nameof(DocumentIssueBusinessModel.VatRegisters)}[{i}]",
                        nameof(DocumentVatRegisterIssue.OssShippingCountry)),
                    msg
                );
            }
        }
    }

    private void ValidateRecordsDimensionSplits(List<DocumentRecordIssue> records)
    {
        // Records is read without a null check, so the model must carry a list, even an empty one.
        // Records with a null or empty split list are skipped.
        for (int i = 0; i < records.Count; i++)
        {
            if (records[i].DimensionSplits != null && records[i].DimensionSplits.Count > 0)
            {
                // The sum must match ValuePLN exactly, with no tolerance. Splits of 60.00 and
                // 40.00 pass for a ValuePLN of 100.00, while 60.00 and 39.99 fail.
                decimal sum = records[i].DimensionSplits.Sum(x => x.SplitValue);

                if (sum != records[i].ValuePLN)
                {
                    CustomError(FullKey($"{nameof(DocumentIssueBusinessModel.Records)}[{i}]", nameof(DocumentRecordIssue.DimensionSplits)),
                        $"Suma pól {nameof(DocumentRecordDimensionSplitIssue.SplitValue)} musi się równać wartości pola {nameof(DocumentRecordIssue.ValuePLN)}.");
                }
            }
        }
    }

    private void ValidateRecordsFeatures(List<DocumentRecordIssue> records, int yearId)
    {
        // Like the dimension-split check, this needs Records to be non-null. Each missing feature
        // is reported under a key built from both indexes, such as Records[1] and Features[0].
        for(int i = 0; i < records.Count; i++)
        {
            if(records[i].Features != null)
            {
                for (int j = 0; j < records[i].Features.Count; j++)
                {
                    // Only a negative result counts as missing here, so zero is accepted. The same
                    // holds for the document-level features, the year and the currency table.
                    if (_featureDataAdapter.Value.IsDocumentRecordFeatureExist(records[i].Features[j], yearId, false) < 0)
                    {
                        NotFound(FullKey($"{nameof(DocumentIssueBusinessModel.Records)}[{i}]", $"{nameof(DocumentRecordIssue.Features)}[{j}]"));
                    }
                }
            }
        }

    }

    private void ValidateFeatures(List<int> features, int yearId)
    {
        // Document-level features are optional. A null list adds no errors.
        if (features is null)
        {
            return;
        }

        for(int i = 0; i < features .Count; i++)
        {
            if (_featureDataAdapter.Value.IsDocumentFeatureExist(features[i], yearId, false) < 0)
            {
                NotFound($"{nameof(DocumentIssueBusinessModel.Features)}[{i}]");
            }
        }
    }

    private void ValidateCurrency(string currency, int? currencyRateTableId)
    {
        // The table is checked only when a currency code is given and the table id is positive. A
        // blank currency or an id of 0 skips the check entirely.
        if (!string.IsNullOrWhiteSpace(currency) && currencyRateTableId.HasValue && currencyRateTableId.Value > 0)
        {
            if (_currencyTableDataAdapter.Value.IsExist(currencyRateTableId.Value, currency) < 0)
            {
                NotFound(nameof(DocumentIssueBusinessModel.CurrencyRateTableId));
            }
        }
    }

    private void ValidateBankAccounts(int? contractorPositionId, List<int?> bankAccounts)
    {
        // Nothing is checked without a contractor position or without any account ids.
        if (!contractorPositionId.HasValue || bankAccounts is null || !bankAccounts.Any())
        {
            return;
        }
        foreach (var bankAccount in bankAccounts)
        {
            // Value is safe here because the list holds only ids that had a value. The first
            // account not tied to the position, meaning a result of zero or less, throws
            // immediately, so the remaining accounts are not checked.
            if (_isExistDataAdapter.Value.IsBankAccountExistByPosition(bankAccount.Value, contractorPositionId.Value) <= 0)
            {
                throw new BankAccountForPositionNotFoundException(bankAccount.Value, contractorPositionId.Value);
            }
        }
    }

    private void ValidateYearId(int yearId)
    {
        // A negative result is treated as a missing year and thrown at once, instead of being
        // collected like the later errors.
        if (_yearDataAdapter.Value.IsExist(yearId) < 0)
        {
            throw new YearNotFoundException(yearId);
        }
    }
}
