/*
 * Exposes the business-document issue controller for API version 2026.2 and extends the 2026.1
 * mediator approach to sale documents. It inherits the asynchronous purchase actions, the mediator
 * and the Swagger descriptions from the 2026.1 controller. It hides the synchronous sale invoice
 * and sale correction actions and replaces them with asynchronous actions on the same routes. Each
 * of these sends an AddNewBusinessDocumentCommandRequest with a sales character through the
 * mediator and turns the result into an HTTP response.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using PrilaDex.WebAPI.Attributes;
using PrilaDex.WebAPI.Base.Interfaces;
using PrilaDex.WebAPI.Core.Extensions;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_2;
using PrilaDex.WebAPI.Module.FKF.Documents.CQRS.Commands.AddNew.BusinessDocument;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Asp.Versioning;
using Swashbuckle.Swagger.Annotations;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Business;
using PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_1;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_2
{
    [ApiVersion(2026.2)]
    [ControllerName("FKDocumentsBussinessIssue")]
    [AuthorizeSession]
    [ExceptionLogHandling]
    public class FKDocumentsBusinessIssueV2026_2Controller : FKDocumentsBusinessIssueV2026_1Controller
    {
        /// <summary>
        /// Forwards every dependency, including the mediator, to the 2026.1 constructor, which
        /// stores the mediator in the protected field used below.
        /// </summary>
        public FKDocumentsBusinessIssueV2026_2Controller(
            IMessageBus messageBus,
            ILogService logService,
            IDocumentService documentService,
            IDocumentBusinessService documentBusinessService,
            IMediator mediator)
            : base(messageBus, logService, documentService, documentBusinessService, mediator)
        {

        }

        /// <summary>
        /// Removed from routing and made to throw, as 2026.1 does for purchases, so the sale
        /// invoice route resolves to the asynchronous action.
        /// </summary>
        [NonAction]
        public override IHttpActionResult NewSaleInvoice([FromBody] BusinessDocumentIssue documentIssue)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Receives the same treatment so the sale correction route also reaches only the
        /// asynchronous action.
        /// </summary>
        [NonAction]
        public override IHttpActionResult NewSaleInvoiceCorrection([FromBody] BusinessDocumentIssue documentIssue)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reuses the descriptions declared in 2026.1 and takes the 2026.2 request model as the
        /// body.
        /// </summary>
        [HttpPost, WebApiRoute("NewSaleInvoice")]
        [SwaggerResponse(HttpStatusCode.Created, Type = typeof(DocumentV2026_1Response))] //201
        [SwaggerResponse(HttpStatusCode.Conflict, ConflictSwaggerDescription)] //409
        [SwaggerResponse(HttpStatusCode.BadRequest, BadRequestSwaggerDescription)] //400
        [SwaggerResponse(HttpStatusCode.NotFound, NotFoundSwaggerDescription)] //404
        [ValidateModelState]
        public async Task<IHttpActionResult> NewSaleInvoice([FromBody] BusinessDocumentIssueV2026_2Request documentIssue, CancellationToken cancellationToken = default)
        {
            // FK_DocumentSalesInvoice selects the document kind for the handler. The rest of the
            // command is built the same way as in the purchase actions.
            var commandRequest = new AddNewBusinessDocumentCommandRequest
            {
                Document = documentIssue,
                Character = enumFKDocumentCharacter.FK_DocumentSalesInvoice,
                RequestUri = Request.RequestUri.ToString()
            };

            // Sent through the mediator inherited from 2026.1, passing along the request's
            // cancellation token.
            var result = await _mediator.Send(commandRequest, cancellationToken);

            // The result's HTTP hint selects the status code, as in the other command-based
            // actions.
            return GenerateResponseFromFluentResult(result, result.GetHttpHint());
        }

        [HttpPost, WebApiRoute("NewSaleInvoiceCorrection")]
        [SwaggerResponse(HttpStatusCode.Created, Type = typeof(DocumentV2026_1Response))] //201
        [SwaggerResponse(HttpStatusCode.Conflict, ConflictSwaggerDescription)] //409
        [SwaggerResponse(HttpStatusCode.BadRequest, BadRequestSwaggerDescription)] //400
        [SwaggerResponse(HttpStatusCode.NotFound, NotFoundSwaggerDescription)] //404
        [ValidateModelState]
        public async Task<IHttpActionResult> NewSaleInvoiceCorrection([FromBody] BusinessDocumentIssueV2026_2Request documentIssue, CancellationToken cancellationToken = default)
        {
            // Differs from NewSaleInvoice only in using the sales invoice correction character.
            var commandRequest = new AddNewBusinessDocumentCommandRequest
            {
                Document = documentIssue,
                Character = enumFKDocumentCharacter.FK_DocumentSalesInvoiceCorrection,
                RequestUri = Request.RequestUri.ToString()
            };

            var result = await _mediator.Send(commandRequest, cancellationToken);

            return GenerateResponseFromFluentResult(result, result.GetHttpHint());
        }
    }
}
