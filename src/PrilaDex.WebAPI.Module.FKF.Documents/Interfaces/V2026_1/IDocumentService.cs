/*
 * Declares fetching a DocumentV2026_1Response for the document that a DocumentIdentifier points
 * to.
 */
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1;
using PrilaDex.WebAPI.Module.FKF.Common.Helpers;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1
{
    public interface IDocumentService
    {
        DocumentV2026_1Response GetDocument(DocumentIdentifier documentIdentifier);
    }
}
