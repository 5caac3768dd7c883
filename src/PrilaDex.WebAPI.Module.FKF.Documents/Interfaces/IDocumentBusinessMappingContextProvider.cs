/*
 * Declares how a mapping context is built from a 2026_2 business document request and a document
 * character.
 */
namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;

using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_2;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;

public interface IDocumentBusinessMappingContextProvider
{
    DocumentBusinessMappingContext BuildContext(BusinessDocumentIssueV2026_2Request documentIssue,
        enumFKDocumentCharacter character);
}
