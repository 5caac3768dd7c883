/*
 * Declares the mapping of a BusinessDocumentIssueV2026_2Request into a DocumentIssueBusinessModel.
 */
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_2;
using PrilaDex.WebAPI.Module.FKF.Documents.BusinessModels;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_2
{
    public interface IBusinessDocumentMapper
    {
        /// <summary>
        /// A DocumentBusinessMappingContext is passed along with the request, so the result can
        /// depend on more than the request alone.
        /// </summary>
        DocumentIssueBusinessModel Map(
            BusinessDocumentIssueV2026_2Request documentIssue,
            DocumentBusinessMappingContext mappingContext);
    }
}
