/*
 * Exposes HTTP endpoints that create and check FK documents of four kinds: simple, sale invoice,
 * purchase invoice and custom. Each POST action passes its request model to the service's SaveNew
 * overload for that model type. It then reads the stored document back with GetDocumentV2 using
 * the returned identifier and answers 201 Created with a link to the Get action of the FKDocuments
 * controller. Each PATCH action on the same route name hands the model to the matching Validate
 * overload and returns its message list with 200 OK. The only state is the service reference, so
 * requests do not depend on each other.
 */
using PrilaDex.WebAPI.Attributes;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Interface.Exceptions;
using PrilaDex.WebAPI.Interface.FKF.Common.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.Interfaces;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.SaleInvoice;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Simple;
using PrilaDex.WebAPI.Interface.ViewModels;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Business;
using PrilaDex.WebAPI.Interface.FKF.Documents;
using PrilaDex.WebAPI.Interface.Enums;
using MediatR;
using Asp.Versioning;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_0
{
    /// <summary>
    /// Kontroler wystawiania dokumentów FK w wersji 2026_0
    /// </summary>
    [AuthorizeSession]
    [FkfCommonExceptionFilter]
    [ControllerName("FKDocumentsIssue")]
    [ApiVersion(2026.0)]
    public class FkDocumentsIssueController : AdvancedApiController, IFKDocumentsIssueController
    {
        /// <summary>
        /// This is the controller's single dependency, and saving, reading and validation all go
        /// through it. Which overload runs depends on the compile-time type of the request model
        /// each action declares.
        /// </summary>
        private readonly IDocumentService _documentService;


        /// <summary>
        /// The service is stored without a null check, so a missing service shows up as a
        /// NullReferenceException only when an action first uses it.
        /// </summary>
        public FkDocumentsIssueController(IDocumentService documentService)
        {
            _documentService = documentService;
        }

        /// <summary>
        /// Dodaje nowy dokument prosty (bez ewidencji VAT, rozrachunków i płatności walutowych).
        /// </summary>
        /// <param name="documentIssue">Wystawiany dokument</param>
        [HttpPost]
        [WebApiRoute("NewSimple")]
        [WebApiRoute("NewSimple", includeWildcard: true)]
        [ValidateModelState]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. W przypadku gdy nie odnaleziono żądanego roku. W przypadku gdy nie odnaleziono żądanego kontrahenta. W przypadku gdy model jest niepoprawny.")]
        public IHttpActionResult AddNew([FromBody] Interface.FKF.Documents.ViewModels.Issue.Simple.DocumentIssue documentIssue)
        {
            // SaveNew must complete before GetDocumentV2, because the read is driven by the
            // identifier it returns. That identifier carries both the Id and the YearId, and both
            // go into the Location link below.
            var documentIdentifier = _documentService.SaveNew(documentIssue);
            // The response body is the document as read back after saving, not the submitted
            // request model.
            var document = _documentService.GetDocumentV2(documentIdentifier);

            // Builds the Location URL from the route named DefaultApi, aimed at the FKDocuments
            // controller's Get action. For example, an identifier with Id 15 and YearId 3 gives
            // route values id=15 and yearId=3. Because Url.Link is used, the link is absolute.
            return Created<DocumentV2>(Url.Link("DefaultApi", new { controller = "FKDocuments", action = "Get", id = documentIdentifier.Id, yearId = documentIdentifier.YearId }), document);
        }

        /// <summary>
        /// Dodaje nowy dokument proste do faktury sprzedaży (ewidencja VAT i rozrachunki).
        /// </summary>
        /// <param name="documentIssue">Wystawiany dokument</param>
        [HttpPost]
        [WebApiRoute("NewSaleInvoice")]
        [WebApiRoute("NewSaleInvoice", includeWildcard: true)]
        [ValidateModelState]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. W przypadku gdy nie odnaleziono żądanego roku. W przypadku gdy nie odnaleziono żądanego kontrahenta. W przypadku gdy model jest niepoprawny.")]
        public IHttpActionResult AddNew([FromBody] Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentIssue documentIssue)
        {
            // This is the same save-then-read sequence as for simple documents. The SaleInvoice
            // model type makes the compiler pick the service's sale-invoice SaveNew overload, so
            // changing the parameter type silently changes which save logic runs.
            var documentIdentifier = _documentService.SaveNew(documentIssue);
            var document = _documentService.GetDocumentV2(documentIdentifier);

            return Created<DocumentV2>(Url.Link("DefaultApi", new { controller = "FKDocuments", action = "Get", id = documentIdentifier.Id, yearId = documentIdentifier.YearId }), document);
        }

        /// <summary>
        /// Dodaje nowy dokument proste do faktury zakupu (ewidencja VAT i rozrachunki).
        /// </summary>
        /// <param name="documentIssue">Wystawiany dokument</param>
        [HttpPost]
        [WebApiRoute("NewPurchaseInvoice")]
        [WebApiRoute("NewPurchaseInvoice", includeWildcard: true)]
        [ValidateModelState]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. W przypadku gdy nie odnaleziono żądanego roku. W przypadku gdy nie odnaleziono żądanego kontrahenta. W przypadku gdy model jest niepoprawny.")]
        public IHttpActionResult AddNew([FromBody] Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentIssue documentIssue)
        {
            // The PurchaseInvoice model type selects the purchase-invoice SaveNew overload. The
            // read-back and the Created link work exactly as in the other POST actions.
            var documentIdentifier = _documentService.SaveNew(documentIssue);
            var document = _documentService.GetDocumentV2(documentIdentifier);
            return Created<DocumentV2>(Url.Link("DefaultApi", new { controller = "FKDocuments", action = "Get", id = documentIdentifier.Id, yearId = documentIdentifier.YearId }), document);
        }

        /// <summary>
        /// Dodaje nowy dokument niestandardowy.
        /// </summary>
        /// <param name="documentIssue">Wystawiany dokument</param>
        [HttpPost]
        [ValidateModelState]
        [WebApiRoute("NewCustom")]
        [WebApiRoute("NewCustom", includeWildcard: true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy nie odnaleziono żądanego rachunku bankowego. W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. W przypadku gdy nie odnaleziono żądanego roku. W przypadku gdy nie odnaleziono żądanego kontrahenta. W przypadku gdy model jest niepoprawny.")]
        public IHttpActionResult AddNew([FromBody] Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentIssue documentIssue)
        {
            // The Custom model type selects the service's overload for custom documents. Routing
            // to this action relies on the NewCustom route names above, which differ from the
            // other POST actions.
            var documentIdentifier = _documentService.SaveNew(documentIssue);
            var document = _documentService.GetDocumentV2(documentIdentifier);
            return Created<DocumentV2>(Url.Link("DefaultApi", new { controller = "FKDocuments", action = "Get", id = documentIdentifier.Id, yearId = documentIdentifier.YearId }), document);
        }

        /// <summary>
        /// Sprawdza poprawność danych dokumentu (walidacja w ramach zapisu).
        /// </summary>
        /// <param name="documentIssue">Dokument do weryfikacji</param>
        [HttpPatch]
        [WebApiRoute("NewSimple")]
        [WebApiRoute("NewSimple", includeWildcard: true)]
        [ValidateModelState]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku. W przypadku gdy nie odnaleziono żądanego kontrahenta.W przypadku gdy model jest niepoprawny.")]
        public IHttpActionResult Validate([FromBody] Interface.FKF.Documents.ViewModels.Issue.Simple.DocumentIssue documentIssue)
        {
            // The service's message list is sent with 200 OK whatever it contains, so an empty
            // list and a list of warnings get the same status. Callers must read the list itself
            // to know the outcome.
            var warnings = _documentService.Validate(documentIssue);
            return Ok(warnings);
        }

        /// <summary>
        /// Sprawdza poprawność danych dokumentu (walidacja w ramach zapisu).
        /// </summary>
        /// <param name="documentIssue">Dokument do weryfikacji</param>
        [HttpPatch]
        [WebApiRoute("NewCustom")]
        [WebApiRoute("NewCustom", includeWildcard: true)]
        [ValidateModelState]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego rachunku bankowego.W przypadku gdy nie odnaleziono żądanego roku. W przypadku gdy nie odnaleziono żądanego kontrahenta.W przypadku gdy model jest niepoprawny.")]
        public IHttpActionResult Validate([FromBody] Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentIssue documentIssue)
        {
            // Shares the NewCustom route names with the custom POST action and is told apart only
            // by the PATCH verb. Its messages come back unchanged with 200 OK.
            var warnings = _documentService.Validate(documentIssue);
            return Ok(warnings);
        }

        /// <summary>
        /// Sprawdza poprawność danych dokumentu (walidacja w ramach zapisu) dla faktury sprzedaży.
        /// </summary>
        /// <param name="documentIssue">Dokument do weryfikacji</param>
        [HttpPatch]
        [WebApiRoute("NewSaleInvoice")]
        [WebApiRoute("NewSaleInvoice", includeWildcard: true)]
        [ValidateModelState]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku. W przypadku gdy nie odnaleziono żądanego kontrahenta.W przypadku gdy model jest niepoprawny.")]
        public IHttpActionResult Validate([FromBody] Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentIssue documentIssue)
        {
            // Uses the sale-invoice Validate overload, chosen by the model type. An empty result
            // still returns 200 OK with an empty list.
            var warnings = _documentService.Validate(documentIssue);
            return Ok(warnings);
        }

        /// <summary>
        /// Sprawdza poprawność danych dokumentu (walidacja w ramach zapisu) dla faktury zakupu.
        /// </summary>
        /// <param name="documentIssue">Dokument do weryfikacji</param>
        [HttpPatch]
        [WebApiRoute("NewPurchaseInvoice")]
        [WebApiRoute("NewPurchaseInvoice", includeWildcard: true)]
        [ValidateModelState]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku. W przypadku gdy nie odnaleziono żądanego kontrahenta.W przypadku gdy model jest niepoprawny.")]
        public IHttpActionResult Validate([FromBody] Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentIssue documentIssue)
        {
            // Uses the purchase-invoice Validate overload and returns its messages unchanged with
            // 200 OK.
            var warnings = _documentService.Validate(documentIssue);
            return Ok(warnings);
        }
    }
}
