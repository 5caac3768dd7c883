/*
 * Serves a GET endpoint that returns one document identified by its id and the id of the year it
 * belongs to. The action builds an identifier from the two route values, asks the injected
 * document service for the document and returns it with 200. Three exceptions from that work are
 * turned into responses: a missing document or year becomes 404 and is logged as a warning, and an
 * invalid model becomes 400 and is logged as an error. Any other exception is not caught by the
 * action.
 */
using PrilaDex.WebAPI.Attributes;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Common.Helpers;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1;
using Swashbuckle.Swagger.Annotations;
using static System.Environment;
using System.Net;
using System.Web.Http;
using Asp.Versioning;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_1
{
    [AuthorizeSession]
    [ExceptionLogHandling]
    [ControllerName("FKDocuments")]
    [ApiVersion(2026.1)]
    public class DocumentsController : AdvancedApiController
    {
        #region Private variables

        private readonly ILogger _logger;
        private readonly IDocumentService _documentService;

        #endregion

        #region Constructors

        public DocumentsController(ILogger logger, IDocumentService documentService)
        {
            _logger = logger;
            _documentService = documentService;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Pobiera dokument.
        /// </summary>
        /// <param name="id">Id dokumentu.</param>
        /// <param name="yearId">Id roku, do którego należy dokument.</param>
        /// <returns>Dane dokumentu.</returns>
        [HttpGet]
        [WebApiRoute("{id:int}/{yearId:int}")]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(Document))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. W przypadku gdy nie odnaleziono żądanego roku.")]
        public IHttpActionResult Get(int id, int yearId)
        {
            try
            {
                DocumentIdentifier identifier = new DocumentIdentifier(id, yearId);
                Document document = _documentService.GetDocument(identifier);

                return Ok(document);
            }
            catch (DocumentNotFoundException exc)
            {
                // The request URI and the exception message are joined with the platform newline,
                // so each log entry shows which call failed and why.
                _logger.LogWarning(Request.RequestUri + NewLine + exc.Message);

                return NotFound(exc.Message);
            }
            catch (YearNotFoundException exc)
            {
                _logger.LogWarning(Request.RequestUri + NewLine + exc.Message);

                return NotFound(exc.Message);
            }
            catch (ModelStateIsInvalidException exc)
            {
                // Logs the model-state errors instead of the message, and passes the model state
                // to BadRequest so the client receives the per-field errors.
                _logger.LogError(Request.RequestUri + NewLine + ToString(exc.ModelState));

                return BadRequest(exc.Message, exc.ModelState);
            }
        }

        #endregion
    }
}
