/*
 * Exposes the business-document issue controller for API version 2026.1 and moves creation of
 * purchase invoices and purchase invoice corrections onto MediatR. The inherited synchronous
 * actions that take a BusinessDocumentIssue are hidden from routing and throw if called. New
 * asynchronous actions on the same routes accept a BusinessDocumentIssueV2026_2Request instead.
 * Each one wraps the body in an AddNewBusinessDocumentCommandRequest tagged with a document
 * character, sends it through the mediator, and builds the HTTP response from the returned result
 * and its status hint. Actions not overridden here keep the base behaviour.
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

namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_1
{
    [ApiVersion(2026.1)]
    [ControllerName("FKDocumentsBussinessIssue")]
    [AuthorizeSession]
    [ExceptionLogHandling]
    public class FKDocumentsBusinessIssueV2026_1Controller : FKDocumentsBusinessIssueController
    {
        /// <summary>
        /// Protected so the 2026.2 controller can send its own commands through the same mediator
        /// instance.
        /// </summary>
        protected readonly IMediator _mediator;

        /// <summary>
        /// These are protected constants because attribute arguments must be compile-time
        /// constants, and the 2026.2 controller reuses them in its own Swagger responses.
        /// </summary>
        protected const string ConflictSwaggerDescription = "W przypadku przekoroczenia limitu analityk w zapisie. W przypadku braku unikalności ustawień FK.";
        protected const string BadRequestSwaggerDescription = "W przypadku gdy model jest niepoprawny.";
        /// <summary>
        /// Concatenating string constants still yields a constant, so the whole 404 description can
        /// be used in the attributes below.
        /// </summary>
        protected const string NotFoundSwaggerDescription = "Nie odnaleziono pozycji rodzaju towaru. " +
            "Nie odnaleziono pozycji działu. " +
            "Nie odnaleziono pozycji rodzaju kontrahenta o kodzie. " +
            "Nie odnaleziono pozycji rodzaju kosztu. " +
            "Nie odnaleziono pozycji słownika. " +
            "Nie odnaleziono wartości wymiaru w słowniku dla elementu. " +
            "Nie odnaleziono pozycji kontrahenta. " +
            "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. " +
            "W przypadku gdy nie odnaleziono żądanego roku. " +
            "W przypadku gdy nie odnaleziono żądanego kontrahenta. " +
            "Nie podano wartości elementu słownika. " +
            "Nie odnaleziono wymiaru.";

        public FKDocumentsBusinessIssueV2026_1Controller(
            IMessageBus messageBus,
            ILogService logService,
            IDocumentService documentService,
            IDocumentBusinessService documentBusinessService,
            IMediator mediator)
            : base(messageBus, logService, documentService, documentBusinessService)
        {
            _mediator = mediator;
        }


        /// <summary>
        /// NonAction takes the inherited synchronous action out of routing, so only the
        /// asynchronous overload below serves this route. The override throws because nothing
        /// should reach it.
        /// </summary>
        [NonAction]
        public override IHttpActionResult NewPurchaseInvoice([FromBody] BusinessDocumentIssue documentIssue)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Hidden and made to throw for the same reason as NewPurchaseInvoice above.
        /// </summary>
        [NonAction]
        public override IHttpActionResult NewPurchaseInvoiceCorrection([FromBody] BusinessDocumentIssue documentIssue)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Same route as the hidden base action. The 201 response is documented with
        /// DocumentV2026_1Response, and the model-state check runs as an attribute filter before
        /// the method body.
        /// </summary>
        [HttpPost, WebApiRoute("NewPurchaseInvoice")]
        [SwaggerResponse(HttpStatusCode.Created, Type = typeof(DocumentV2026_1Response))] //201
        [SwaggerResponse(HttpStatusCode.Conflict, ConflictSwaggerDescription)] //409
        [SwaggerResponse(HttpStatusCode.BadRequest, BadRequestSwaggerDescription)] //400
        [SwaggerResponse(HttpStatusCode.NotFound, NotFoundSwaggerDescription)] //404
        [ValidateModelState]
        public async Task<IHttpActionResult> NewPurchaseInvoice([FromBody] BusinessDocumentIssueV2026_2Request documentIssue, CancellationToken cancellationToken = default)
        {
            // The character is the only thing that separates this command from the correction
            // action. The body is passed as-is, and the full request URI travels with the command.
            var commandRequest = new AddNewBusinessDocumentCommandRequest
            {
                Document = documentIssue,
                Character = enumFKDocumentCharacter.FK_DocumentPurchaseInvoice,
                RequestUri = Request.RequestUri.ToString()
            };

            // Forwarding the request's cancellation token lets the handler observe an aborted
            // call.
            var result = await _mediator.Send(commandRequest, cancellationToken);

            // GetHttpHint reads the status hint carried by the result, and the base method uses it
            // to pick the response.
            return GenerateResponseFromFluentResult(result, result.GetHttpHint());
        }

        [HttpPost, WebApiRoute("NewPurchaseInvoiceCorrection")]
        [SwaggerResponse(HttpStatusCode.Created, Type = typeof(DocumentV2026_1Response))] //201
        [SwaggerResponse(HttpStatusCode.Conflict, ConflictSwaggerDescription)] //409
        [SwaggerResponse(HttpStatusCode.BadRequest, BadRequestSwaggerDescription)] //400
        [SwaggerResponse(HttpStatusCode.NotFound, NotFoundSwaggerDescription)] //404
        [ValidateModelState]
        public async Task<IHttpActionResult> NewPurchaseInvoiceCorrection([FromBody] BusinessDocumentIssueV2026_2Request documentIssue, CancellationToken cancellationToken = default)
        {
            // Built exactly as in NewPurchaseInvoice, except that it uses the purchase invoice
            // correction character.
            var commandRequest = new AddNewBusinessDocumentCommandRequest
            {
                Document = documentIssue,
                Character = enumFKDocumentCharacter.FK_DocumentPurchaseInvoiceCorrection,
                RequestUri = Request.RequestUri.ToString()
            };

            var result = await _mediator.Send(commandRequest, cancellationToken);

            return GenerateResponseFromFluentResult(result, result.GetHttpHint());
        }
    }
}
