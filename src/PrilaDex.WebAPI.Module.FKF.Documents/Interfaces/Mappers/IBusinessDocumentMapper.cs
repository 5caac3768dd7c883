/*
 * Declares converting a business document issue into a custom DocumentIssue, given the document
 * character, accounting scheme and document type settings, contractor position, optional feature
 * id and year id.
 */
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Business;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;

public interface IBusinessDocumentMapper
{
    DocumentIssue Map(BusinessDocumentIssue documentIssue, enumFKDocumentCharacter character,
        BusinessObjectAccountingSchemeModel accountingSchemeSettings,
        BusinessObjectDocumentTypeModel documentTypeSettings, int contractorPosition,
        int? featureId, int yearId);
}
