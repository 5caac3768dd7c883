using PrilaDex.WebAPI.Base.Interfaces;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Module.FKF.Documents.Exceptions;
using PrilaDex.WebAPI.Interface.FKF.Documents.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using System;
using System.Data.SqlClient;
using System.Net;
using System.Web.Http;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Rdf;
using PrilaDex.WebAPI.Attributes;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Core.Exceptions;
using Swashbuckle.Swagger.Annotations;
using Asp.Versioning;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers;

/// <summary>
/// Kontroler API dokumentów finansowych - obsługa operacji na załącznikach
/// </summary>
[AuthorizeSession]
[ExceptionLogHandling]
[ControllerName("FKDocumentAttachments")]
[ApiVersion("2025.1")]
[ApiVersion("2025.2")]
[ApiVersion("2026.0")]
public class FKDocumentAttachmentsController : AdvancedApiController, IFKDocumentAttachmentsController
{
    /// <summary>
    /// Failures are split between two sinks. SQL and model-state errors go to logService at error
    /// level. Rejections caused by the request itself go to messageBus as informational messages.
    /// </summary>
    private readonly IMessageBus messageBus;
    private readonly ILogService logService;
    private readonly IDocumentRdfService documentRdfService;


    public FKDocumentAttachmentsController(
        IMessageBus messageBus,
        ILogService logService,
        IDocumentRdfService documentRdfService)
    { 
        this.messageBus = messageBus;
        this.logService = logService;
        this.documentRdfService = documentRdfService;
    }

    /// <summary>
    /// Operacja dodania załącznika
    /// </summary>
    /// <param name="documentId">Identyfikator dokumentu</param>
    /// <param name="yearId">Rok dla którego wykonywane jest zapytanie.</param>
    /// <param name="newDocumentAttachment">Dodawany załącznik</param>
    /// <response code="204">Powodzenie.</response>
    /// <response code="400">W przypadku błędu wykonania procedury SQL
    /// Przesłana treść załącznika nie jest prawidłowym formatem Base-64.
    /// Nieprawidłowa długość tablicy lub ciągu znaków Base-64.
    /// Dokument nie pochodzi z Bufora.
    /// Operacja niemożliwa do wykonania.
    /// W przypadku gdy model jest niepoprawny.
    /// </response>
    /// <response code="404">W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku.</response>
    [HttpPost]
    [WebApiRoute("AddNew", false, true)]
    [WebApiRoute("AddNew/{documentId:int}/{yearId:int}")]
    [SwaggerResponse(HttpStatusCode.NoContent)]
    [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku błędu wykonania procedury SQL Przesłana treść załącznika nie jest prawidłowym formatem Base-64. Nieprawidłowa długość tablicy lub ciągu znaków Base-64. Dokument nie pochodzi z Bufora. Operacja niemożliwa do wykonania. W przypadku gdy model jest niepoprawny.")]
    [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku.")]
    [ValidateModelState]
    public virtual IHttpActionResult AddNew([FromUri] int documentId, [FromUri] int yearId, [FromBody] RdfDocumentAttachment newDocumentAttachment)
    {
        // Each listed exception maps to a status code. Any other exception leaves the action and
        // is handled by the pipeline, including the class-level ExceptionLogHandling attribute.
        try
        {
            // documentId and yearId are bound from the URI on both routes: from the path in the
            // second form and from the query string in the first.
            documentRdfService.AddNewAttachment(documentId, yearId, newDocumentAttachment);
            return NoContent();
        }
        catch (SqlException e)
        {
            // The log keeps the full exception text, stack included. The client receives only its
            // message behind a fixed prefix.
            logService.Error($"{Request.RequestUri}{Environment.NewLine}{e}");
            return BadRequest($"Błąd wykonania procedury SQL: {e.Message}");
        }
        catch (RdfBase64ContentAttachemntInvalidException e)
        {
            // Every message starts with the request URI and a line break, so each entry shows
            // which call produced it. Invalid Base-64 content is answered with 400.
            messageBus.SendMessage(enumMessageType.Informational,
                $"{Request.RequestUri}{Environment.NewLine}{e.Message}");
            return BadRequest(e.Message);
        }
        catch (RdfFkDocumentNotBufferException e)
        {
            // A document that exists but is not in the buffer is a 400, not a 404. Only
            // DocumentNotFoundException yields 404.
            messageBus.SendMessage(enumMessageType.Informational,
                $"{Request.RequestUri}{Environment.NewLine}{e.Message}");
            return BadRequest(e.Message);
        }
        catch (DocumentNotFoundException e)
        {
            messageBus.SendMessage(enumMessageType.Informational,
                $"{Request.RequestUri}{Environment.NewLine}{e.Message}");
            return NotFound(e.Message);
        }
        catch (ModelStateIsInvalidException e)
        {
            // The model state is both logged and returned, so the client sees which fields failed.
            logService.Error($"{Request.RequestUri}{Environment.NewLine}{ToString(e.ModelState)}");
            return BadRequest(e.Message, e.ModelState);
        }
    }

    /// <summary>
    /// Operacja aktualizacji załącznika
    /// </summary>
    /// <param name="documentId">Identyfikator dokumentu</param>
    /// <param name="yearId">Rok dla którego wykonywane jest zapytanie.</param>
    /// <param name="newDocumentAttachment">Aktualizowany załącznik</param>
    /// <response code="204">Powodzenie.</response>
    /// <response code="400">W przypadku błędu wykonania procedury SQL.
    /// Przesłana treść załącznika nie jest prawidłowym formatem Base-64.
    /// Nieprawidłowa długość tablicy lub ciągu znaków Base-64.
    /// Dokument nie pochodzi z Bufora.
    /// Operacja niemożliwa do wykonania.
    /// W przypadku gdy model jest niepoprawny.
    /// </response>
    /// <response code="404">W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku.</response>
    [HttpPut]
    [WebApiRoute("Update", false, true)]
    [WebApiRoute("Update/{documentId:int}/{yearId:int}")]
    [SwaggerResponse(HttpStatusCode.NoContent)]
    [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku błędu wykonania procedury SQL Przesłana treść załącznika nie jest prawidłowym formatem Base-64. Nieprawidłowa długość tablicy lub ciągu znaków Base-64. Dokument nie pochodzi z Bufora. Operacja niemożliwa do wykonania. W przypadku gdy model jest niepoprawny.")]
    [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku.")]
    [ValidateModelState]
    public virtual IHttpActionResult Update([FromUri] int documentId, [FromUri] int yearId, [FromBody] RdfDocumentAttachment newDocumentAttachment)
    {
        // Uses the same exception mapping as AddNew. Keep the two catch lists in step so both
        // verbs answer alike.
        try
        {
            documentRdfService.UpdateAttachment(documentId, yearId, newDocumentAttachment);
            return NoContent();
        }
        catch (SqlException e)
        {
            logService.Error($"{Request.RequestUri}{Environment.NewLine}{e}");
            return BadRequest($"Błąd wykonania procedury SQL: {e.Message}");
        }
        catch (RdfBase64ContentAttachemntInvalidException e)
        {
            messageBus.SendMessage(enumMessageType.Informational,
                $"{Request.RequestUri}{Environment.NewLine}{e.Message}");
            return BadRequest(e.Message);
        }
        catch (RdfFkDocumentNotBufferException e)
        {
            messageBus.SendMessage(enumMessageType.Informational,
                $"{Request.RequestUri}{Environment.NewLine}{e.Message}");
            return BadRequest(e.Message);
        }
        catch (DocumentNotFoundException e)
        {
            messageBus.SendMessage(enumMessageType.Informational,
                $"{Request.RequestUri}{Environment.NewLine}{e.Message}");
            return NotFound(e.Message);
        }
        catch (ModelStateIsInvalidException e)
        {
            logService.Error($"{Request.RequestUri}{Environment.NewLine}{ToString(e.ModelState)}");
            return BadRequest(e.Message, e.ModelState);
        }
    }
}
