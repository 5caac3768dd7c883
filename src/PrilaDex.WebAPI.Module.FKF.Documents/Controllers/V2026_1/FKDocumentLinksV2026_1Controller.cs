/*
 * Makes the FKDocumentLinks controller available under API version 2026.1 with session
 * authorization and exception logging, and takes every action from FKDocumentLinksController.
 */
using Microsoft.Extensions.Logging;
using PrilaDex.WebAPI.Base.Interfaces;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using System.Web.Http;
using Asp.Versioning;
using PrilaDex.WebAPI.Attributes;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_1
{
    [ApiVersion(2026.1)]
    [ControllerName("FKDocumentLinks")]
    [AuthorizeSession]
    [ExceptionLogHandling]
    public class FKDocumentLinksV2026_1Controller : FKDocumentLinksController
    {
        /// <summary>
        /// Hands the three dependencies unchanged to the base constructor and adds no state of its
        /// own.
        /// </summary>
        public FKDocumentLinksV2026_1Controller(
            IMessageBus messageBus,
            ILogService logService,
            IDocumentRdfService documentRdfService)
            : base(messageBus, logService, documentRdfService)
        {
        }
    }
}
