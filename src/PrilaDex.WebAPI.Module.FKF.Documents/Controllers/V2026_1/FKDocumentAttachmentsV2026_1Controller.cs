/*
 * Publishes the FKDocumentAttachments controller for API version 2026.1 with session authorization
 * and exception logging, and inherits all of its actions from FKDocumentAttachmentsController.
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
    [ControllerName("FKDocumentAttachments")]
    [AuthorizeSession]
    [ExceptionLogHandling]
    public class FKDocumentAttachmentsV2026_1Controller : FKDocumentAttachmentsController
    {
        /// <summary>
        /// Passes the message bus, log service and RDF document service straight to the base
        /// controller and keeps nothing here.
        /// </summary>
        public FKDocumentAttachmentsV2026_1Controller(
            IMessageBus messageBus,
            ILogService logService,
            IDocumentRdfService documentRdfService)
            : base(messageBus, logService, documentRdfService)
        {
        }
    }
}
