/*
 * Gathers the settings a business document issue request needs before it can be mapped: the
 * accounting year, document type settings, accounting scheme, contractor position and an optional
 * verification feature id. BuildContext fixes the order: it resolves the year and document type,
 * checks the type's character into ModelState, throws if any error was recorded, and only then
 * resolves the remaining values. Settings lookups go through lazily created data adapters, and
 * each lookup must find exactly one match or a WarningException is thrown.
 */
using System;
using System.ComponentModel;
using System.Linq;
using PrilaDex.WebAPI.Base.ExtensionMethods;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Common.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Documents.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;
using PrilaDex.WebAPI.Module.FKF.Documents.Repositories;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Business;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_2;
using NotFoundException = PrilaDex.WebAPI.Module.FKF.Documents.Exceptions.NotFoundException;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services
{
  /// <summary>
  /// ModelState comes from the FKValidationService base; errors recorded by
  /// ValidateDocumentTypeCharacter are acted on only in BuildContext.
  /// </summary>
  internal class DocumentBusinessMappingContextProvider : Core.Base.FKValidationService, IDocumentBusinessMappingContextProvider
  {
    private readonly ICommonService _commonService;
    /// <summary>
    /// Lazy defers building each adapter until its first Value access, so the feature adapter is
    /// created only for requests marked for manual verification.
    /// </summary>
    private readonly Lazy<FkSettingsDataAdapter> _fkSettingsDataAdapter;
    private readonly Lazy<FeatureDataAdapter> _featureDataAdapter;
    private readonly DocumentTypeRepository _documentTypeRepository;

    public DocumentBusinessMappingContextProvider(ICommonService commonService, Lazy<FkSettingsDataAdapter> fkSettingsDataAdapter,
      Lazy<FeatureDataAdapter> featureDataAdapter, DocumentTypeRepository documentTypeRepository)
    {
      _commonService = commonService;
      _fkSettingsDataAdapter = fkSettingsDataAdapter;
      _featureDataAdapter = featureDataAdapter;
      _documentTypeRepository = documentTypeRepository;
    }

    public DocumentBusinessMappingContext BuildContext(
      BusinessDocumentIssueV2026_2Request documentIssue, Interface.Enums.enumFKDocumentCharacter character)
    {
      // A null IssueDate falls back to today's date, so the year is always resolved from some
      // date.
      var year = _commonService.GetYear(documentIssue.IssueDate ?? DateTime.Now.Date);
      // Throws WarningException unless exactly one document type matches, so the validation below
      // always receives a settings object.
      var documentTypeSettings = GetDocumentTypeSettings(documentIssue);
      // Validation records errors instead of throwing, and the ModelState check on the next line
      // turns them into one exception before the scheme, position and feature lookups run.
      ValidateDocumentTypeCharacter(documentIssue, character, documentTypeSettings, year);
      if (!ModelState.IsValid) throw new Core.Exceptions.ModelStateIsInvalidException(ModelState);
      var accountingSchemeSettings = GetAccountingSchemeSettings(documentIssue, documentTypeSettings);
      var contractorPosition = GetContractorPosition(documentIssue);
      var verificationFeatureId = GetVerificationFeature(documentIssue, documentTypeSettings, year.Id);
      
      return new DocumentBusinessMappingContext(year,
        documentTypeSettings, accountingSchemeSettings, contractorPosition, verificationFeatureId, character);
    }

    private void ValidateDocumentTypeCharacter(
      BusinessDocumentIssueV2026_2Request documentIssue,
      Interface.Enums.enumFKDocumentCharacter character,
      BusinessObjectDocumentTypeModel documentTypeSettings,
      PrilaDex.WebAPI.Interface.FKF.Common.ViewModels.Year year)
    {
      // When the request names no document type code, the code of the settings found by feature is
      // used, so the repository check still runs.
      var documentTypeCode = string.IsNullOrWhiteSpace(documentIssue.DocumentType)
        ? documentTypeSettings.Code
        : documentIssue.DocumentType;
      var documentType = _documentTypeRepository.GetByCodeAndYear(documentTypeCode, year.Id);

      // A missing type records a not-found error and returns, which skips both character checks.
      if (documentType == null)
      {
        this.NotFound("DocumentType");
        return;
      }

      // Only these four characters are accepted. For example, a type with character
      // ReversalDocument passes here but must still equal the requested character below.
      var supported =
        documentType.Character == Interface.Enums.enumFKDocumentCharacter.ReversalDocument ||
        documentType.Character == Interface.Enums.enumFKDocumentCharacter.ReversalDocumentCorrections ||
        documentType.Character == Interface.Enums.enumFKDocumentCharacter.CorrectionOfDocument ||
        documentType.Character == Interface.Enums.enumFKDocumentCharacter.CorrectionOfDocumentCorrections;

      if (!supported)
      {
        // The message lists the Polish names of the four accepted characters, read from each
        // value's EnumPolishName attribute.
        this.CustomError("DocumentType", "Nieobsługiwany charakter typu dokumentu. " +
                                               $"Obsługiwane charaktery typów dokumentów: [" +
                                               $"{Interface.Enums.enumFKDocumentCharacter.ReversalDocument.GetAttributeDescription<EnumPolishName>()}, " +
                                               $"{Interface.Enums.enumFKDocumentCharacter.ReversalDocumentCorrections.GetAttributeDescription<EnumPolishName>()}, " +
                                               $"{Interface.Enums.enumFKDocumentCharacter.CorrectionOfDocument.GetAttributeDescription<EnumPolishName>()}, " +
                                               $"{Interface.Enums.enumFKDocumentCharacter.CorrectionOfDocumentCorrections.GetAttributeDescription<EnumPolishName>()}" +
                                               $"].");
        return;
      }

      // This check is reached only for a supported type. For example, a ReversalDocument type
      // requested with character CorrectionOfDocument is rejected.
      if (documentType.Character != character)
      {
        this.CustomError("DocumentType", "Niewspierany charakter typu dokumentu");
      }
    }

    /// <summary>
    /// The lookup depends on which fields are filled. No code means a search by feature, a code
    /// without a feature means a search by code, and both filled means a search by both. If both
    /// are blank, the feature search runs with the blank value.
    /// </summary>
    private BusinessObjectDocumentTypeModel GetDocumentTypeSettings(
      BusinessDocumentIssueV2026_2Request doc)
    {
      if (string.IsNullOrWhiteSpace(doc.DocumentType))
        return GetUniqueDocumentTypeByFeature(doc.DocumentTypeFeature);

      if (string.IsNullOrWhiteSpace(doc.DocumentTypeFeature))
        return GetUniqueDocumentTypeByCode(doc.DocumentType);

      return GetUniqueDocumentTypeByCodeAndFeature(doc.DocumentType, doc.DocumentTypeFeature);
    }

    private BusinessObjectDocumentTypeModel GetUniqueDocumentTypeByFeature(string documentTypeFeature)
    {
      var documentTypes = _fkSettingsDataAdapter.Value.GetDocumentTypeByFeature(documentTypeFeature);

      // Exactly one match is required. Zero matches throws a not-found warning and two or more
      // throws an ambiguity warning; the two sibling lookups below follow the same rule.
      if (documentTypes.Count == 1)
      {
        return documentTypes[0];
      }

      if (documentTypes.Count == 0)
      {
        throw new WarningException(ErrorMessages.DocumentTypeNotFoundByFeature(documentTypeFeature));
      }

      throw new WarningException(ErrorMessages.FoundMoreThanOneDocumentTypeByFeature(documentTypeFeature));
    }

    private BusinessObjectDocumentTypeModel GetUniqueDocumentTypeByCode(string documentType)
    {
      var documentTypes = _fkSettingsDataAdapter.Value.GetDocumentTypeByCode(documentType);

      if (documentTypes.Count == 1)
      {
        return documentTypes[0];
      }

      if (documentTypes.Count <= 0)
      {
        throw new WarningException(ErrorMessages.DocumentTypeNotFound(documentType));
      }

      throw new WarningException(ErrorMessages.FoundMoreThanOneDocumentType(documentType));
    }

    private BusinessObjectDocumentTypeModel GetUniqueDocumentTypeByCodeAndFeature(string documentType,
      string documentTypeFeature)
    {
      var documentTypes =
        _fkSettingsDataAdapter.Value.GetDocumentTypeByCodeAndFeature(documentType, documentTypeFeature);

      if (documentTypes.Count == 1)
      {
        return documentTypes[0];
      }

      if (documentTypes.Count <= 0)
      {
        throw new WarningException(
          ErrorMessages.DocumentTypeNotFoundByCodeAndFeature(documentType, documentTypeFeature));
      }

      throw new WarningException(ErrorMessages.FoundMoreThanOneDocumentTypeByCodeAndFeature(documentType,
        documentTypeFeature));
    }

    private BusinessObjectAccountingSchemeModel GetAccountingSchemeSettings(
      BusinessDocumentIssueV2026_2Request documentIssue, BusinessObjectDocumentTypeModel documentTypeSettings)
    {
      // If the request gives no scheme, the document type's code is used as the scheme code.
      var accountingSchemeCode = string.IsNullOrWhiteSpace(documentIssue.AccountingScheme)
        ? documentTypeSettings.Code
        : documentIssue.AccountingScheme;

      var accountingSchemes = _fkSettingsDataAdapter.Value.GetAccountingScheme(accountingSchemeCode);

      // Same single-match rule as the document type lookups: zero matches or more than one throws
      // WarningException.
      if (accountingSchemes.Count == 1)
      {
        return accountingSchemes.First();
      }

      if (accountingSchemes.Count == 0)
      {
        throw new WarningException(ErrorMessages.AccountingSchemeNotFound(accountingSchemeCode));
      }

      throw new WarningException(ErrorMessages.FoundMoreThanOneAccountingScheme(accountingSchemeCode));
    }

    private int GetContractorPosition(BusinessDocumentIssueV2026_2Request documentIssue)
    {
      // An explicit position in the request wins, and the settings lookup is skipped.
      if (documentIssue.ContractorPosition != null)
        return (int) documentIssue.ContractorPosition;

      // Otherwise the position is read from the Position dictionary for the contractor. A blank
      // result throws a warning, and a non-numeric value makes int.Parse below throw
      // FormatException.
      var positionValue =
        _fkSettingsDataAdapter.Value.GetPosition(documentIssue.Contractor,
          Interface.Enums.FKConfigurator.DictionaryType.Position);

      if (string.IsNullOrWhiteSpace(positionValue))
      {
        throw new WarningException(ErrorMessages.ContractorPositionNotFound(documentIssue.Contractor));
      }

      return int.Parse(positionValue);
    }

    private int? GetVerificationFeature(BusinessDocumentIssueV2026_2Request documentIssue,
      BusinessObjectDocumentTypeModel documentType, int yearId)
    {
      // Returns null when the request is not for manual verification, or when the feature adapter
      // returns no list.
      if (!documentIssue.ForManualVerification)
        return null;

      var documents = _featureDataAdapter.Value.GetListOfDocuments(yearId);

      if (documents == null)
        return null;

      // Picks the first document whose Name equals the type's DocumentFeatureForVerification,
      // ignoring case, and returns its Oid. The result is null when no name matches.
      return documents
        .FirstOrDefault(x => string.Equals(x.Name, documentType.DocumentFeatureForVerification,
          StringComparison.InvariantCultureIgnoreCase))?.Oid;
    }
  }
}
