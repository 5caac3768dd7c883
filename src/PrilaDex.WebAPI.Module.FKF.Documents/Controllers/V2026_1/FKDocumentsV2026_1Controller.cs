using System;
using System.Net;
using System.Web.Http;
using Asp.Versioning;
using Microsoft.Extensions.Logging;
using PrilaDex.WebAPI.Attributes;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Common.Helpers;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using Swashbuckle.Swagger.Annotations;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_1
{
    /// <summary>
    /// Operacje na dokumentach.
    /// </summary>
    [ApiVersion("2026.1")]
    [AuthorizeSession]
    [ExceptionLogHandling]
    [ControllerName("FKDocuments")]
    public class FKDocumentsV2026_1Controller : AdvancedApiController
    {
        private readonly ILogger _logger;
        private readonly IDocumentService _documentService;

        /// <inheritdoc/>
        public FKDocumentsV2026_1Controller(ILogger logger,
            IDocumentService documentService)
        {
            _logger = logger;
            _documentService = documentService;
        }

        /// <summary>
        /// Pobranie danych dokumentu.
        /// </summary>
        /// <remarks>
        /// Przykład: /api/v2026.1/FKDocuments/12345/2025
        /// <br></br>
        /// Możliwe <b>type</b>:<br></br>
        /// • 2 - Faktura VAT zakupu<br></br>
        /// • 3 - Faktura VAT zbytu<br></br>
        /// • 4 - Faktura VAT zakupu środka trwałego<br></br>
        /// • 5 - Faktura VAT sprzedaży środka trwałego<br></br>
        /// • 6 - Faktura zakupu UPTK<br></br>
        /// • 7 - Faktura zbytu UPTK<br></br>
        /// • 8 - Paragon kasowy<br></br>
        /// • 9 - Paragon RAR<br></br>
        /// • 10 - Paragon zewnętrzny<br></br>
        /// • 11 - Korekta VAT zakupu<br></br>
        /// • 12 - Korekta VAT zbytu<br></br>
        /// • 13 - Korekta VAT zakupu środka trwałego<br></br>
        /// • 14 - Korekta VAT zbytu środka trwałego<br></br>
        /// • 15 - Korekta VAT zakupu UPTK<br></br>
        /// • 16 - Korekta VAT zbytu UPTK<br></br>
        /// • 17 - Korekta VAT zakupu towarów zaliczkowych<br></br>
        /// • 18 - Korekta VAT zbytu towarów zaliczkowych<br></br>
        /// • 19 - Faktura zakupu towarów zaliczkowych<br></br>
        /// • 20 - Faktura zbytu towarów zaliczkowych<br></br>
        /// • 21 - Faktura VAT zakupu środka eksploatacji<br></br>
        /// • 22 - Faktura VAT zbytu środka eksploatacji<br></br>
        /// • 23 - Korekta VAT zakupu środka eksploatacji<br></br>
        /// • 24 - Korekta VAT zbytu środka eksploatacji<br></br>
        /// • 102 - Faktura proforma zakupu<br></br>
        /// • 103 - Faktura proforma zbytu<br></br>
        /// • 104 - Umowa zakupu<br></br>
        /// • 105 - Umowa zbytu<br></br>
        /// • 106 - Zamówienie zakupu<br></br>
        /// • 107 - Zamówienie zbytu<br></br>
        /// • 120 - Faktura dodatkowa zakupu<br></br>
        /// • 121 - Faktura dodatkowa zbytu<br></br>
        /// • 122 - Faktura RR<br></br>
        /// • 200 - Dokument KP<br></br>
        /// • 201 - Dokument KW<br></br>
        /// • 202 - Dokument WB<br></br>
        /// • 220 - Korekta FVAT/RR<br></br>
        /// </remarks>
        [HttpGet]
        [WebApiRoute("{id:int}/{yearId:int}")]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(Document))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. " +
            "W przypadku gdy nie odnaleziono żądanego roku.")]
        public virtual IHttpActionResult Get(int id, int yearId)
        {
            try
            {
                // The int route constraints ensure both values are integers before this point, and
                // a non-numeric segment never matches this route. The pair identifies one document
                // within one year, so the same id in another year is a different document.
                var identifier = new DocumentIdentifier(id, yearId);
                // This is the only service call, so every exception handled below comes from this
                // lookup.
                var response = _documentService.GetDocument(identifier);
                return Ok(response);
            }
            catch (DocumentNotFoundException e)
            {
                // DocumentNotFoundException and YearNotFoundException are caught separately but
                // handled identically. Each writes a warning with the request URI and returns 404
                // with its message.
                _logger.LogWarning($"{Request.RequestUri}{Environment.NewLine}{e.Message}");
                return NotFound(e.Message);
            }
            catch (YearNotFoundException e)
            {
                _logger.LogWarning($"{Request.RequestUri}{Environment.NewLine}{e.Message}");
                return NotFound(e.Message);
            }
            catch (ModelStateIsInvalidException e)
            {
                // A model state failure from the service is logged as an error with the full model
                // state. It returns 400 carrying that state. No other exception type is caught
                // here.
                _logger.LogError($"{Request.RequestUri}{Environment.NewLine}{ToString(e.ModelState)}");
                return BadRequest(e.Message, e.ModelState);
            }
        }
    }
}
