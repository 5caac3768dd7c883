/*
 * Exposes two POST endpoints that add a new business document, one for each document character,
 * and both hand off to the private AddNew. AddNew first saves the issue through the concrete
 * business service, then reads the saved document back through IDocumentService using the returned
 * identifier. It answers 201 with the document and a link built on the DefaultApi route to the
 * FKDocuments Get action. The two conflict exceptions become 409 and an invalid model becomes 400.
 * The not-found exceptions caught in AddNew become 404. The model-state failure is written to the
 * log service, and every other caught failure is sent to the message bus as an Error.
 */
using PrilaDex.WebAPI.Attributes;
using PrilaDex.WebAPI.Base.Interfaces;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using Swashbuckle.Swagger.Annotations;
using System;
using static System.Environment;
using System.Net;
using System.Web.Http;
using Asp.Versioning;

namespace PrilaDex.WebAPI.Module.FKF.Documents.LanrolinFixBusinessIssue
{
    [ExceptionLogHandling]
    [AuthorizeSession]
    [ControllerName("FKDocumentsBussinessIssue")]
    [ApiVersion(2026.1)]
    public class FKDocumentBusinessIssueV2026_1Controller : AdvancedApiController
    {
        private readonly IMessageBus _messageBus;
        private readonly ILogService _logService;
        private readonly IDocumentService _documentService;
        /// <summary>
        /// Concrete service that performs the save and returns the new document's identifier.
        /// IDocumentService is used only afterwards, to load the saved document.
        /// </summary>
        private readonly DocumentBusinessServiceV2026_1 _documentBusinessService;


        public FKDocumentBusinessIssueV2026_1Controller(IMessageBus messageBus, ILogService logService, IDocumentService documentService,
            DocumentBusinessServiceV2026_1 documentBusinessService)
        {
            _messageBus = messageBus;
            _logService = logService;
            _documentService = documentService;
            _documentBusinessService = documentBusinessService;
        }

        /// <summary>
        /// Dodaje nowy dokument Z.KUP.
        /// </summary>
        /// <param name="documentIssue">Dane nowego dokumentu.</param>
        /// <returns>Dodany dokument.</returns>
        [HttpPost]
        [WebApiRoute("NewPurchaseInvoice")]
        [SwaggerResponse(HttpStatusCode.Created, Type = typeof(Document))]
        [SwaggerResponse(HttpStatusCode.Conflict, "W przypadku przekoroczenia limitu analityk w zapisie. W przypadku braku unikalności ustawień FK.")]
        [SwaggerResponse(HttpStatusCode.BadRequest, "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, "Nie odnaleziono pozycji rodzaju towaru. " +
                                                  "Nie odnaleziono pozycji działu. " +
                                                  "Nie odnaleziono pozycji rodzaju kontrahenta o kodzie. " +
                                                  "Nie odnaleziono pozycji rodzaju kosztu. " +
                                                  "Nie odnaleziono pozycji słownika. " +
                                                  "Nie odnaleziono wartości wymiaru w słowniku dla elementu. " +
                                                  "Nie odnaleziono pozycji kontrahenta. " +
                                                  "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. " +
                                                  "W przypadku gdy nie odnaleziono żądanego roku. W przypadku gdy nie odnaleziono żądanego kontrahenta. " +
                                                  "Nie podano wartości elementu słownika. " +
                                                  "Nie odnaleziono wymiaru.")]
        [ValidateModelState]
        public IHttpActionResult NewPurchaseInvoice([FromBody] BusinessDocumentIssueV2026_1 documentIssue)
        {
            // Passes fkKPI as the document character. The correction endpoint below is identical
            // except that it passes fkKKPI.
            return AddNew(documentIssue: documentIssue, character: enumFKDocumentCharacter.fkKPI);
        }

        /// <summary>
        /// Dodaje nowy dokument korkty Z.KUP.
        /// </summary>
        /// <param name="documentIssue">Dane nowego dokumentu.</param>
        /// <returns>Dodany dokument.</returns>
        [HttpPost]
        [WebApiRoute("NewPurchaseInvoiceCorrection")]
        [SwaggerResponse(HttpStatusCode.Created, Type = typeof(Document))]
        [SwaggerResponse(HttpStatusCode.Conflict, "W przypadku przekoroczenia limitu analityk w zapisie. W przypadku braku unikalności ustawień FK.")]
        [SwaggerResponse(HttpStatusCode.BadRequest, "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, "Nie odnaleziono pozycji rodzaju towaru. " +
                                                  "Nie odnaleziono pozycji działu. " +
                                                  "Nie odnaleziono pozycji rodzaju kontrahenta o kodzie. " +
                                                  "Nie odnaleziono pozycji rodzaju kosztu. " +
                                                  "Nie odnaleziono pozycji słownika. " +
                                                  "Nie odnaleziono wartości wymiaru w słowniku dla elementu. " +
                                                  "Nie odnaleziono pozycji kontrahenta. " +
                                                  "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. " +
                                                  "W przypadku gdy nie odnaleziono żądanego roku. W przypadku gdy nie odnaleziono żądanego kontrahenta. " +
                                                  "Nie podano wartości elementu słownika. " +
                                                  "Nie odnaleziono wymiaru.")]
        [ValidateModelState]
        public IHttpActionResult NewPurchaseInvoiceCorrection([FromBody] BusinessDocumentIssueV2026_1 documentIssue)
        {
            return AddNew(documentIssue: documentIssue, character: enumFKDocumentCharacter.fkKKPI);
        }

        /// <summary>
        /// Shared body of both endpoints. The character argument is the only thing that differs
        /// between them, and it is handed straight to SaveNew.
        /// </summary>
        private IHttpActionResult AddNew(BusinessDocumentIssueV2026_1 documentIssue, enumFKDocumentCharacter character)
        {
            // This local function hides the inherited NotFound for the catch blocks below, so
            // every 404 also sends its message to the bus. Inside it, base.NotFound is required to
            // reach the inherited method; without base, the call would recurse into this local
            // function.
            IHttpActionResult NotFound(Exception exc)
            {
                _messageBus.SendMessage(enumMessageType.Error, Request.RequestUri + NewLine + exc.Message);

                return base.NotFound(exc.Message);
            }

            try
            {
                // The save runs first. If it throws, nothing is read back and the matching catch
                // block decides the response.
                var identifier = _documentBusinessService.SaveNew(documentIssue, character);
                // Because the read-back happens after SaveNew has returned, a
                // DocumentNotFoundException or YearNotFoundException raised here is still reported
                // as 404 even though the save already completed.
                var document = _documentService.GetDocument(identifier);

                // The anonymous object supplies the route values for the link. For example, an
                // identifier with Id 15 and YearId 3 yields a link to the FKDocuments Get action
                // with id=15 and yearId=3. The loaded document becomes the response body.
                return this.Created(Url.Link("DefaultApi", new { controller = "FKDocuments", action = "Get", id = identifier.Id, yearId = identifier.YearId }), document);
            }
            catch (RecordAnalyticsExceededException exc)
            {
                // Both conflict cases return 409 with the exception message and report it to the
                // bus, not to the log service.
                _messageBus.SendMessage(enumMessageType.Error, Request.RequestUri + NewLine + exc.Message);

                return Conflict(exc.Message);
            }
            catch (FkSettingNotUniqueException exc)
            {
                _messageBus.SendMessage(enumMessageType.Error, Request.RequestUri + NewLine + exc.Message);

                return Conflict(exc.Message);
            }
            catch (ModelStateIsInvalidException exc)
            {
                // Unlike the other failures, this one goes to the log service and records the
                // model-state errors rather than the message. The model state is also returned to
                // the client in the 400 response.
                _logService.Error(Request.RequestUri + NewLine + ToString(exc.ModelState));

                return BadRequest(exc.Message, exc.ModelState);
            }
            catch (ProductTypePositionNotFoundException exc)
            {
                // From here on, each catch block uses the local NotFound, so the 404 body is the
                // exception message and the same text is sent to the bus.
                return NotFound(exc);
            }
            catch (ProductPositionNotFoundException exc)
            {
                return NotFound(exc);
            }
            catch (DepartmentNotFoundException exc)
            {
                return NotFound(exc);
            }
            catch (ContractorTypePositionNotFoundException exc)
            {
                return NotFound(exc);
            }
            catch (CostTypePositionNotFoundException exc)
            {
                return NotFound(exc);
            }
            catch (AdditionalAccountPositionNotFoundException exc)
            {
                return NotFound(exc);
            }
            catch (AdditionalDimensionNotFoundException exc)
            {
                return NotFound(exc);
            }
            catch (ContractorPositionNotFoundException exc)
            {
                return NotFound(exc);
            }
            catch (FkSettingNotFoundException exc)
            {
                return NotFound(exc);
            }
            catch (DocumentNotFoundException exc)
            {
                return NotFound(exc);
            }
            catch (YearNotFoundException exc)
            {
                return NotFound(exc);
            }
            catch (ContractorNotFoundException exc)
            {
                return NotFound(exc);
            }
            catch (MissingAdditionalDictionaryForDimensionException exc)
            {
                return NotFound(exc);
            }
            catch (AdditionalDimensionWithIndexNotFoundException exc)
            {
                // Exceptions of any type not listed in these catch blocks are not handled in
                // AddNew and leave the action unchanged.
                return NotFound(exc);
            }
        }
    }
}
