/*
 * Declares saving a business document issue for a given document character, returning the new
 * document's identifier.
 */
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Business;
using PrilaDex.WebAPI.Module.FKF.Common.Helpers;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;

public interface IDocumentBusinessService
{
    DocumentIdentifier SaveNew(BusinessDocumentIssue documentIssue, enumFKDocumentCharacter character);
}
