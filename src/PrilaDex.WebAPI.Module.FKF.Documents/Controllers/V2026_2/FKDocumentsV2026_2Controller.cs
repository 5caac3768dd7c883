/*
 * Makes the FKDocuments controller available under API version 2026.2 by inheriting everything
 * from the 2026.1 controller, with session authorization and exception logging applied.
 */
using Asp.Versioning;
using Microsoft.Extensions.Logging;
using PrilaDex.WebAPI.Attributes;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_1;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_2
{
    [ApiVersion(2026.2)]
    [ControllerName("FKDocuments")]
    [AuthorizeSession]
    [ExceptionLogHandling]
    public class FKDocumentsV2026_2Controller : FKDocumentsV2026_1Controller
    {
        /// <summary>
        /// Only forwards the logger and document service to the 2026.1 constructor.
        /// </summary>
        public FKDocumentsV2026_2Controller(
            ILogger logger,
            IDocumentService documentService)
            : base(logger, documentService)
        {
        }
    }
}
