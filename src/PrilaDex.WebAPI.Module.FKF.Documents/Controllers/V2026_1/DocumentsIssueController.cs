/*
 * Exposes HTTP endpoints that create and validate three kinds of FK documents: custom internal,
 * sale and purchase. Each kind has its own typed issue service. The POST actions pass the model to
 * that service's Save, read the stored document back through the shared document service using the
 * returned identifier, and answer 201 with it. The PATCH actions only call Validate and return the
 * resulting messages with 200. Every action maps the same four not-found exceptions to 404 and the
 * invalid-model exception to 400, logging the request URI first.
 */
using Asp.Versioning;
using Microsoft.Extensions.Logging;

using PrilaDex.WebAPI.Attributes;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Common.Helpers;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1;

using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

using Swashbuckle.Swagger.Annotations;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_1
{
    /// <summary>
    /// Warstwa prezentacji dokumentów.
    /// </summary>
    [AuthorizeSession]
    [PrilaDex.WebAPI.Module.FKF.Common.Exceptions.FkfCommonExceptionFilter]
    [ControllerName("FKDocumentsIssue")]
    [ApiVersion("2026.1")]
    public class DocumentsIssueController : AdvancedApiController
    {
        /// <summary>
        /// Shared by all six actions: a warning for each not-found case and an error for each
        /// invalid-model case, both written as the request URI followed by the details on a new
        /// line.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Saves and validates custom internal documents; used only by AddNewCustomAsync and
        /// ValidateCustomAsync.
        /// </summary>
        private readonly IDocumentIssueService<CustomDocumentIssue> _customIssueDocumentService;

        /// <summary>
        /// Saves and validates sale documents; used only by AddNewSaleInvoice and
        /// ValidateSaleAsync.
        /// </summary>
        private readonly IDocumentIssueService<SaleDocumentIssue> _saleDocumentIssueService;

        /// <summary>
        /// Saves and validates purchase documents; used only by AddNewPurchaseInvoice and
        /// ValidatePurchaseAsync.
        /// </summary>
        private readonly IDocumentIssueService<PurchaseDocumentIssue> _purchaseDocumentIssueService;

        /// <summary>
        /// Used by the three add actions to turn the identifier returned by Save into the full
        /// Document sent back to the client. The validate actions do not touch it.
        /// </summary>
        private readonly IDocumentService _documentService;

        /// <summary>
        /// Konstruktor kontrolera dokumentów.
        /// </summary>
        public DocumentsIssueController(ILogger logger, 
                                        IDocumentIssueService<CustomDocumentIssue> customIssueDocumentService,
                                        IDocumentIssueService<SaleDocumentIssue> saleDocumentIssueService,
                                        IDocumentIssueService<PurchaseDocumentIssue> purchaseDocumentIssueService,
                                        IDocumentService documentService)
        {
            // Dependencies are stored as given with no null checks, so a null argument only shows
            // up as an exception when an action first uses that field.
            _logger = logger;
            _customIssueDocumentService = customIssueDocumentService;
            _saleDocumentIssueService = saleDocumentIssueService;
            _purchaseDocumentIssueService = purchaseDocumentIssueService;
            _documentService = documentService;
        }

        #region IFK

        /// <summary>
        /// Dodaje dokument wewnętrzny FK.
        /// </summary>
        /// <param name="documentIssue">Dokument do dodania.</param>
        /// <returns>Żądany dokument.</returns>
        [HttpPost]
        [PrilaDex.WebAPI.Interface.Attributes.WebApiRoute(routeName: "NewCustom", includeDataSource: true, includeTildeSlash: true)]
        [PrilaDex.WebAPI.Attributes.ValidateModelState]
        [SwaggerResponse(HttpStatusCode.Created, Type = typeof(Document))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. " +
                                                                "W przypadku gdy nie odnaleziono żądanego roku. " +
                                                                "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        public async Task<IHttpActionResult> AddNewCustomAsync([FromBody] CustomDocumentIssue documentIssue, CancellationToken cancellationToken = default)
        {
            // The try covers both the save and the read-back, so a not-found exception from either
            // step ends as 404. Nothing here undoes a save that succeeded before GetDocument
            // threw.
            try
            {
                // Save yields only an identifier; the submitted model itself is never echoed back.
                DocumentIdentifier documentIdentifier = _customIssueDocumentService.Save(documentIssue);

                // Reading the document back makes the response reflect what was stored, in the
                // Document shape declared for 201, rather than the CustomDocumentIssue input.
                Document document = _documentService.GetDocument(documentIdentifier);

                // Returns the read-back document as the success result, matching the 201 response
                // declared on this action.
                return Created(document);
            }
            catch (Exception ex) when (ex is YearNotFoundException || ex is DocumentNotFoundException || ex is ContractorNotFoundException || ex is BankAccountForPositionNotFoundException)
            {
                // The when clause limits this branch to the four not-found types; any other
                // exception is not caught here and leaves the action toward the filters applied to
                // the controller.
                _logger.LogWarning($"{Request.RequestUri}{Environment.NewLine}{ex.Message}");

                // The exception message becomes the 404 body, so the four not-found types share
                // one status code and differ only in their text.
                return NotFound(ex.Message);
            }
            catch (ModelStateIsInvalidException ex)
            {
                // Unlike the not-found branch, this logs the model-state contents, formatted by
                // the base ToString helper, at error level.
                _logger.LogError($"{Request.RequestUri}{Environment.NewLine}{ToString(ex.ModelState)}");

                // Both the exception message and the model state it carries go into the 400
                // result, so model errors raised inside the service reach the client with their
                // details.
                return BadRequest(ex.Message, ex.ModelState);
            }
        }

        /// <summary>
        /// Dodaje dokument sprzedaży FK.
        /// </summary>
        /// <param name="documentIssue">Dokument do dodania.</param>
        /// <returns>Żądany dokument.</returns>
        [HttpPost]
        [PrilaDex.WebAPI.Interface.Attributes.WebApiRoute(routeName: "NewSaleInvoice", includeDataSource: true, includeTildeSlash: true)]
        [PrilaDex.WebAPI.Attributes.ValidateModelState]
        [SwaggerResponse(HttpStatusCode.Created, Type = typeof(Document))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. " +
                                                                "W przypadku gdy nie odnaleziono żądanego roku. " +
                                                                "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        public async Task<IHttpActionResult> AddNewSaleInvoice(SaleDocumentIssue documentIssue)
        {
            // Same save-then-read-back flow as AddNewCustomAsync, but through the sale issue
            // service; the exception mapping is identical.
            try
            {
                DocumentIdentifier documentIdentifier = _saleDocumentIssueService.Save(documentIssue);

                // The shared document service resolves sale identifiers too, so the response type
                // stays Document for every kind.
                Document document = _documentService.GetDocument(documentIdentifier);

                return Created(document);
            }
            catch (Exception ex) when (ex is YearNotFoundException || ex is DocumentNotFoundException || ex is ContractorNotFoundException || ex is BankAccountForPositionNotFoundException)
            {
                // Any of the four caught types, including a missing bank account for a position,
                // ends as 404 with its message.
                _logger.LogWarning($"{Request.RequestUri}{Environment.NewLine}{ex.Message}");

                return NotFound(ex.Message);
            }
            catch (ModelStateIsInvalidException ex)
            {
                // Error-level log of the model state, as in the custom action.
                _logger.LogError($"{Request.RequestUri}{Environment.NewLine}{ToString(ex.ModelState)}");

                return BadRequest(ex.Message, ex.ModelState);
            }
        }

        /// <summary>
        /// Dodaje dokument zakupu FK.
        /// </summary>
        /// <param name="documentIssue">Dokument do dodania.</param>
        /// <returns>Żądany dokument.</returns>
        [HttpPost]
        [PrilaDex.WebAPI.Interface.Attributes.WebApiRoute(routeName: "NewPurchaseInvoice", includeDataSource: true, includeTildeSlash: true)]
        [PrilaDex.WebAPI.Attributes.ValidateModelState]
        [SwaggerResponse(HttpStatusCode.Created, Type = typeof(Document))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. " +
                                                                "W przypadku gdy nie odnaleziono żądanego roku. " +
                                                                "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        public async Task<IHttpActionResult> AddNewPurchaseInvoice(PurchaseDocumentIssue documentIssue)
        {
            // Same flow again through the purchase issue service; the identifier from Save is
            // resolved by the same document service.
            try
            {
                DocumentIdentifier documentIdentifier = _purchaseDocumentIssueService.Save(documentIssue);

                // If this lookup throws DocumentNotFoundException, the purchase has already been
                // saved, yet the client receives 404.
                Document document = _documentService.GetDocument(documentIdentifier);

                return Created(document);
            }
            catch (Exception ex) when (ex is YearNotFoundException || ex is DocumentNotFoundException || ex is ContractorNotFoundException || ex is BankAccountForPositionNotFoundException)
            {
                // Warning-level log of the not-found message, as in the other add actions.
                _logger.LogWarning($"{Request.RequestUri}{Environment.NewLine}{ex.Message}");

                return NotFound(ex.Message);
            }
            catch (ModelStateIsInvalidException ex)
            {
                // Error-level log of the model state, as in the other add actions.
                _logger.LogError($"{Request.RequestUri}{Environment.NewLine}{ToString(ex.ModelState)}");

                return BadRequest(ex.Message, ex.ModelState);
            }
        }

        /// <summary>
        /// Walidacja dokumentu wewnętrznego FK.
        /// </summary>
        /// <param name="documentIssue">Dokument do walidacji.</param>
        /// <returns>Wynik walidacji.</returns>
        [HttpPatch]
        [PrilaDex.WebAPI.Interface.Attributes.WebApiRoute(routeName: "NewCustom", includeDataSource: true, includeTildeSlash: true)]
        [PrilaDex.WebAPI.Attributes.ValidateModelState]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego rachunku bankowego. " +
                                                                "W przypadku gdy nie odnaleziono żądanego roku. " +
                                                                "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        public async Task<IHttpActionResult> ValidateCustomAsync(CustomDocumentIssue documentIssue)
        {
            // Validation calls only the service's Validate, so nothing is saved and the document
            // service is not consulted.
            try
            {
                // The messages are returned as produced. An empty sequence still gives 200, so
                // callers must inspect the list, not the status code, to learn whether the
                // document passed.
                IEnumerable<DocumentMessage> result = _customIssueDocumentService.Validate(documentIssue);

                return Ok(result);
            }
            catch (Exception ex) when (ex is YearNotFoundException || ex is DocumentNotFoundException || ex is ContractorNotFoundException || ex is BankAccountForPositionNotFoundException)
            {
                // If Validate throws one of these four types, the request ends as 404 instead of
                // 200 with messages.
                _logger.LogWarning($"{Request.RequestUri}{Environment.NewLine}{ex.Message}");

                return NotFound(ex.Message);
            }
            catch (ModelStateIsInvalidException ex)
            {
                // An invalid model raised from Validate is reported the same way as from Save:
                // error log, then 400 with the model state.
                _logger.LogError($"{Request.RequestUri}{Environment.NewLine}{ToString(ex.ModelState)}");

                return BadRequest(ex.Message, ex.ModelState);
            }
        }

        /// <summary>
        /// Walidacja dokumentu sprzedaży FK.
        /// </summary>
        /// <param name="documentIssue">Dokument do walidacji.</param>
        /// <returns>Wynik walidacji.</returns>
        [HttpPatch]
        [PrilaDex.WebAPI.Interface.Attributes.WebApiRoute(routeName: "NewSaleInvoice", includeDataSource: true, includeTildeSlash: true)]
        [PrilaDex.WebAPI.Attributes.ValidateModelState]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego rachunku bankowego. " +
                                                                "W przypadku gdy nie odnaleziono żądanego roku. " +
                                                                "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        public async Task<IHttpActionResult> ValidateSaleAsync(SaleDocumentIssue documentIssue)
        {
            // This action uses the same route name as AddNewSaleInvoice and differs only by its
            // HttpPatch attribute, which is what selects validation over saving.
            try
            {
                // Returns the sale service's messages unchanged; as with the custom variant, 200
                // alone does not mean the document is valid.
                IEnumerable<DocumentMessage> result = _saleDocumentIssueService.Validate(documentIssue);

                return Ok(result);
            }
            catch (Exception ex) when (ex is YearNotFoundException || ex is DocumentNotFoundException || ex is ContractorNotFoundException || ex is BankAccountForPositionNotFoundException)
            {
                // A not-found during sale validation is logged and mapped exactly like the add
                // actions.
                _logger.LogWarning($"{Request.RequestUri}{Environment.NewLine}{ex.Message}");

                return NotFound(ex.Message);
            }
            catch (ModelStateIsInvalidException ex)
            {
                _logger.LogError($"{Request.RequestUri}{Environment.NewLine}{ToString(ex.ModelState)}");

                return BadRequest(ex.Message, ex.ModelState);
            }
        }

        /// <summary>
        /// Walidacja dokumentu zakupu FK.
        /// </summary>
        /// <param name="documentIssue">Dokument do walidacji.</param>
        /// <returns>Wynik walidacji.</returns>
        [HttpPatch]
        [PrilaDex.WebAPI.Interface.Attributes.WebApiRoute(routeName: "NewPurchaseInvoice", includeDataSource: true, includeTildeSlash: true)]
        [PrilaDex.WebAPI.Attributes.ValidateModelState]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego rachunku bankowego. " +
                                                                "W przypadku gdy nie odnaleziono żądanego roku. " +
                                                                "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        public async Task<IHttpActionResult> ValidatePurchaseAsync(PurchaseDocumentIssue documentIssue)
        {
            // Shares its route name with AddNewPurchaseInvoice; only the HTTP method separates
            // validating a purchase document from saving it.
            try
            {
                // Only the purchase service is involved; no identifier is produced and nothing is
                // read back.
                IEnumerable<DocumentMessage> result = _purchaseDocumentIssueService.Validate(documentIssue);

                return Ok(result);
            }
            catch (Exception ex) when (ex is YearNotFoundException || ex is DocumentNotFoundException || ex is ContractorNotFoundException || ex is BankAccountForPositionNotFoundException)
            {
                // Same 404 mapping as every other action, keyed on the same four exception types.
                _logger.LogWarning($"{Request.RequestUri}{Environment.NewLine}{ex.Message}");

                return NotFound(ex.Message);
            }
            catch (ModelStateIsInvalidException ex)
            {
                // Same 400 mapping as every other action, with the model state logged and
                // returned.
                _logger.LogError($"{Request.RequestUri}{Environment.NewLine}{ToString(ex.ModelState)}");

                return BadRequest(ex.Message, ex.ModelState);
            }
        }
        #endregion
    }
}
