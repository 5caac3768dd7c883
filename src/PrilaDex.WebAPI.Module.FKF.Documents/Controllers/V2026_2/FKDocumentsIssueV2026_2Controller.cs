/*
 * Registers the FKDocumentsIssue controller for API version 2026.2 by deriving from the 2026.1
 * controller without changes, so this version serves the same issue endpoints with the same
 * behaviour. Besides the version, it adds only session authorization and exception logging.
 */
using Asp.Versioning;
using Microsoft.Extensions.Logging;
using PrilaDex.WebAPI.Attributes;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_2;
using PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_1;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_2
{
    [ApiVersion(2026.2)]
    [ControllerName("FKDocumentsIssue")]
    [AuthorizeSession]
    [ExceptionLogHandling]
    public class FKDocumentsIssueV2026_2Controller : FKDocumentsIssueV2026_1Controller
    {
        /// <summary>
        /// Takes the same dependencies as 2026.1 and passes them through unchanged. The document
        /// service stays qualified because both imported Interfaces namespaces declare an
        /// IDocumentService.
        /// </summary>
        public FKDocumentsIssueV2026_2Controller(
            ILogger logger,
            IDocumentIssueService<CustomDocumentIssueV2026_1Request> customIssueDocumentService,
            IDocumentIssueService<SaleDocumentIssueV2026_1Request> saleDocumentIssueService,
            IDocumentIssueService<PurchaseDocumentIssueV2026_1Request> purchaseDocumentIssueService,
            Interfaces.V2026_1.IDocumentService documentService)
            : base(logger, customIssueDocumentService, saleDocumentIssueService, purchaseDocumentIssueService, documentService)
        {
        }
    }
}
