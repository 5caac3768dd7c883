using System;
using System.Collections.Generic;
using System.Net;
using System.Web.Http;
using PrilaDex.WebAPI.Attributes;
using PrilaDex.WebAPI.Base.Interfaces;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Interface.FKF.Documents.Interfaces;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using CustomDocumentIssue = PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentIssue;
using PurchaseInvoiceDocumentIssue = PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentIssue;
using SaleInvoiceDocumentIssue = PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentIssue;
using SimpleDocumentIssue = PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Simple.DocumentIssue;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using Swashbuckle.Swagger.Annotations;
using Asp.Versioning;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers;

/// <summary>
///  Kontroler do obsługi tworzenia dokumentów na FKF.
/// </summary>
[AuthorizeSession]
[ExceptionLogHandling]
[ControllerName("FKDocumentsIssue")]
[ApiVersion(2025.1)]
[ApiVersion(2025.2)]
public class FKDocumentsIssueController : AdvancedApiController, IFKDocumentsIssueController
{
	/// <summary>
	/// Not-found failures are reported through this bus, while model-state failures go only to
	/// logService. Every action below keeps that same split.
	/// </summary>
	private readonly IMessageBus messageBus;
	private readonly ILogService logService;
	/// <summary>
	/// One service handles all four document kinds. The static type of the issue model picks the
	/// SaveNew or Validate overload, so the aliased using directives decide which one runs.
	/// </summary>
	private readonly IDocumentService documentService; 

    /// <summary>
    ///  Konstruktor
    /// </summary>
    /// <param name="messageBus">Serwis do obługi komunikatów (logowania, wysyłania maili)</param>
    /// <param name="logService">Serwis do logowania treści</param>
    /// <param name="documentService">Serwis do obługi wystawienia dokumentów.</param>
    public FKDocumentsIssueController(
		IMessageBus messageBus,
		ILogService logService,
		IDocumentService documentService)
	{
		// Dependencies are stored as given with no null check, so a missing registration shows up
		// only when an action first uses the field.
		this.messageBus = messageBus;
		this.logService = logService;
		this.documentService = documentService;
	}

	#region SimpleIssue

	/// <summary> 
	///  Wystawienie dokumentu na podstawie parametrów biznesowych.
	///  Funkcja służy do obsługi dokumentów prostych (korekt, lików, eksportów, importów, przesunięć magazynowych).
    ///  Dokument wystawiany jest bez NRSP. Tworzenie pozycji nie zmienia aktualnego VATu - VAT nie powstaje. Tworzenie pozycji nie wpływa na stan magazynowy.
    ///  Należy pamiętać, że tworzenie dokumentu księgującego środki pieniężne (w tym kompensat) wymaga uprzedniej rejestracji rachunku bankowego na danym roku dla operacji, którym przypisany jest charakter oraz rachunek bankowy.
	/// </summary> 
	/// <param name="documentIssue">Model dokumentu ksffującego środki pieniężne.</param> 
	/// <returns>Wystawiony dokument</returns>
	[HttpPost]
	[WebApiRoute("NewSimple", isScopedToApiController: true, includeControllerNameInRoute: true)]
	[ValidateModelState]
	[SwaggerResponse(HttpStatusCode.Created, Type = typeof(Document))]
	[SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
    [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. " +
                                                             "W przypadku gdy nie odnaleziono żądanego roku. " +
                                                             "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
	public virtual IHttpActionResult AddNew([FromBody] SimpleDocumentIssue documentIssue)
	{
		// Save first, then read the document back, so the 201 body is the stored document and not
		// the request. The Location link targets the FKDocuments Get action. Its route values
		// carry both Id and YearId of the returned identifier and must match that action's
		// parameter names.
		try
		{
			// wystawienie dokumentu
			var documentIdentifier = this.documentService.SaveNew(documentIssue);

			// pobranie dokumentu
			var wyst = this.documentService.GetDocument(documentIdentifier);

			// zwracamy wystawiony dokument
			return Created(this.Url.Link("DefaultApi", new { controller = "FKDocuments", action = "Get", id = documentIdentifier.Id, yearid = documentIdentifier.YearId }), wyst);
		}
		catch (DocumentNotFoundException ex)
		{
			// The message bus gets the request URI, a newline, then the exception message. The
			// client gets only the exception message, in a 404.
			this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
			return NotFound(ex.Message);
		}
		catch (YearNotFoundException ex)
        {
            // A missing year yields the same 404 as a missing document or contractor. Only the
            // message text tells the client which lookup failed.
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ContractorNotFoundException ex)
        {
            // A missing contractor is reported the same way. If any of these exception types
            // derive from one another, the derived catch must stay above its base or the compiler
            // rejects it.
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ModelStateIsInvalidException ex)
		{
			// Model-state errors are logged with the full state text but never sent over the
			// message bus. The 400 response carries both the message and the model state, so the
			// client sees the per-field errors.
			this.logService.Error($"{Request.RequestUri}{Environment.NewLine}{this.ToString(ex.ModelState)}");
			return BadRequest(ex.Message, ex.ModelState);
		}
	}

	/// <summary> 
	///  Walidacja dokumentu na podstawie parametrów biznesowych.
	///  Funkcja służy do obsługi dokumentów prostych (korekt, lików, eksportów, importów, przesunięć magazynowych).
    ///  Dokument wystawiany jest bez NRSP. Tworzenie pozycji nie zmienia aktualnego VATu - VAT nie powstaje. Tworzenie pozycji nie wpływa na stan magazynowy.
    ///  Należy pamiętać, że tworzenie dokumentu księgującego środki pieniężne (w tym kompensat) wymaga uprzedniej rejestracji rachunku bankowego na danym roku dla operacji, którym przypisany jest charakter oraz rachunek bankowy.
	/// </summary> 
	/// <param name="documentIssue">Model dokumentu ksffującego środki pieniężne.</param> 
	/// <returns>Lista komunikatów walidacyjnych</returns>
	[HttpPatch]
	[WebApiRoute("NewSimple", isScopedToApiController: true, includeControllerNameInRoute: true)]
	[ValidateModelState]
	[SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
	[SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
    [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku. " +
                                                             "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
	public virtual IHttpActionResult Validate([FromBody] SimpleDocumentIssue documentIssue)
	{
		// PATCH on the same NewSimple route validates instead of issuing. Validation findings,
		// including errors, come back in a 200 body. Only the exceptions caught below change the
		// status. DocumentNotFoundException is not mapped here, unlike in AddNew, so it propagates
		// out of the action.
		try
		{
			// walidacja dokumentu
			var documentMessages = this.documentService.Validate(documentIssue);

			// zwracamy kod 200
			return Ok(documentMessages);
		}
        catch (YearNotFoundException ex)
        {
            // A missing year maps to 404 exactly as in the issue action.
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ContractorNotFoundException ex)
        {
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ModelStateIsInvalidException ex)
		{
			// As in AddNew, an invalid model becomes a 400 with the model state, logged but not
			// put on the message bus.
			this.logService.Error($"{Request.RequestUri}{Environment.NewLine}{this.ToString(ex.ModelState)}");
			return BadRequest(ex.Message, ex.ModelState);
		}
	}       

	/// <summary> 
	///  Wystawienie dokumentu na podstawie parametrów biznesowych.
	///  Funkcja służy do obsługi dokumentów prostych (korekt, lików, eksportów, importów, przesunięć magazynowych).
    ///  Dokument wystawiany jest bez NRSP. Tworzenie pozycji nie zmienia aktualnego VATu - VAT nie powstaje. Tworzenie pozycji nie wpływa na stan magazynowy.
    ///  Należy pamiętać, że tworzenie dokumentu księgującego środki pieniężne (w tym kompensat) wymaga uprzedniej rejestracji rachunku bankowego na danym roku dla operacji, którym przypisany jest charakter oraz rachunek bankowy.
	/// </summary> 
	/// <param name="documentIssue">Model dokumentu ksffującego środki pieniężne.</param> 
	/// <returns>Wystawiony dokument</returns>
	[HttpPost]
	[WebApiRoute("NewCustom", isScopedToApiController: true, includeControllerNameInRoute: true)]
	[ValidateModelState]
	[SwaggerResponse(HttpStatusCode.Created, Type = typeof(Document))]
	[SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
    [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego rachunku bankowego. " +
        "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. " +
        "W przypadku gdy nie odnaleziono żądanego roku. " +
        "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
	public virtual IHttpActionResult AddNew([FromBody] CustomDocumentIssue documentIssue)
	{
		// The custom issue follows the simple flow: save, read back, then 201 with the FKDocuments
		// Get link. It additionally maps a missing bank account for a position to 404. Keep this
		// catch list in step with the NotFound description in the Swagger attribute.
		try
		{
			// wystawienie dokumentu
			var documentIdentifier = this.documentService.SaveNew(documentIssue);

			// pobranie dokumentu
			var wyst = this.documentService.GetDocument(documentIdentifier);

			// zwracamy wystawiony dokument
			return Created(this.Url.Link("DefaultApi", new { controller = "FKDocuments", action = "Get", id = documentIdentifier.Id, yearid = documentIdentifier.YearId }), wyst);
		}
		catch (BankAccountForPositionNotFoundException ex)
		{
			// This is reached when a position needs a bank account that cannot be found, as the
			// summary's note on registering the account for the year describes.
			this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
			return NotFound(ex.Message);
		}
		catch (DocumentNotFoundException ex)
		{
			// Document, year and contractor lookups all map to 404 here, as in the simple issue.
			this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
			return NotFound(ex.Message);
		}
		catch (YearNotFoundException ex)
        {
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ContractorNotFoundException ex)
        {
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ModelStateIsInvalidException ex)
		{
			this.logService.Error($"{Request.RequestUri}{Environment.NewLine}{this.ToString(ex.ModelState)}");
			return BadRequest(ex.Message, ex.ModelState);
		}
	}

	/// <summary> 
	///  Walidacja dokumentu na podstawie parametrów biznesowych.
	///  Funkcja służy do obsługi dokumentów prostych (korekt, lików, eksportów, importów, przesunięć magazynowych).
    ///  Dokument wystawiany jest bez NRSP. Tworzenie pozycji nie zmienia aktualnego VATu - VAT nie powstaje. Tworzenie pozycji nie wpływa na stan magazynowy.
    ///  Należy pamiętać, że tworzenie dokumentu księgującego środki pieniężne (w tym kompensat) wymaga uprzedniej rejestracji rachunku bankowego na danym roku dla operacji, którym przypisany jest charakter oraz rachunek bankowy.
	/// </summary> 
	/// <param name="documentIssue">Model dokumentu ksffującego środki pieniężne.</param> 
	/// <returns> Lista komunikatów walidacyjnych </returns>
	[HttpPatch]
	[WebApiRoute("NewCustom", isScopedToApiController: true, includeControllerNameInRoute: true)]
	[ValidateModelState]
	[SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
	[SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
    [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego rachunku bankowego. " +
        "W przypadku gdy nie odnaleziono żądanego roku. " +
        "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
	public virtual IHttpActionResult Validate([FromBody] CustomDocumentIssue documentIssue)
	{
		// Custom validation also maps the missing bank account to 404. DocumentNotFoundException
		// is not caught, so it propagates out of the action.
		try
		{
			// walidacja dokumentu
			var documentMessages = this.documentService.Validate(documentIssue);

			// zwracamy kod 200
			return Ok(documentMessages);
		}
		catch (BankAccountForPositionNotFoundException ex)
		{
			// The log text and 404 body match the issue action, so a failure reads the same
			// whether it came from validating or issuing.
			this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
			return NotFound(ex.Message);
		}
		catch (YearNotFoundException ex)
        {
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ContractorNotFoundException ex)
        {
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ModelStateIsInvalidException ex)
		{
			this.logService.Error($"{Request.RequestUri}{Environment.NewLine}{this.ToString(ex.ModelState)}");
			return BadRequest(ex.Message, ex.ModelState);
		}
	}  

	#endregion // SimpleIssue

	#region SaleInvoice

	/// <summary> 
	///  Wystawienie dokumentu sprzedażowego na podstawie parametrów biznesowych.
	///  Funkcja służy do obsługi dokumentów sprzedażowych (Faktur, faktur zaliczkowych, faktur korekt, faktur proform, rachunków uproszczonych, rachunków korekt uproszczonych, PZ/PE, PWWz, PWMm, MMz, PWId, MMw), PKosztowych (tylko przypadku tworzenia faktury korekty do paragonu).
    ///  Dokument wystawiany jest bez NRSP i od dostawców. Tworzenie pozycji zmienia aktualny VATu - VAT powstaje. Tworzenie pozycji wpływa na stan magazynowy.
    ///  Należy pamiętać, że tworzenie dokumentu księgującego środki pieniężne (w tym kompensat) wymaga uprzedniej rejestracji rachunku bankowego na danym roku dla operacji, którym przypisany jest charakter oraz rachunek bankowy.
	/// </summary> 
	/// <param name="documentIssue">Model dokumentu ksffującego środki pieniężne.</param> 
	/// <returns> Wystawiony dokument </returns>
	[HttpPost]
	[WebApiRoute("NewSaleInvoice", isScopedToApiController: true, includeControllerNameInRoute: true)]
	[ValidateModelState]
	[SwaggerResponse(HttpStatusCode.Created, Type = typeof(Document))]
	[SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
    [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. " +
                                                             "W przypadku gdy nie odnaleziono żądanego roku. " +
                                                             "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
	public virtual IHttpActionResult AddNew([FromBody] SaleInvoiceDocumentIssue documentIssue)
	{
		// Sale invoices use the same save, read-back and 201 flow. This action has no bank-account
		// catch, so a BankAccountForPositionNotFoundException raised here propagates out of the
		// action.
		try
		{
			// wystawienie dokumentu
			var documentIdentifier = this.documentService.SaveNew(documentIssue);

			// pobranie dokumentu
			var wyst = this.documentService.GetDocument(documentIdentifier);

			// zwracamy wystawiony dokument
			return Created(this.Url.Link("DefaultApi", new { controller = "FKDocuments", action = "Get", id = documentIdentifier.Id, yearid = documentIdentifier.YearId }), wyst);
		}
		catch (DocumentNotFoundException ex)
		{
			this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
			return NotFound(ex.Message);
		}
		catch (YearNotFoundException ex)
        {
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ContractorNotFoundException ex)
        {
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ModelStateIsInvalidException ex)
		{
			// Model-state failures for sale invoices are logged and returned as 400 with the
			// state, the same as for the other kinds.
			this.logService.Error($"{Request.RequestUri}{Environment.NewLine}{this.ToString(ex.ModelState)}");
			return BadRequest(ex.Message, ex.ModelState);
		}
	}

	/// <summary> 
	///  Walidacja dokumentu na podstawie parametrów biznesowych.
	///  Funkcja służy do obsługi dokumentów sprzedażowych (Faktur, faktur zaliczkowych, faktur korekt, faktur proform, rachunków uproszczonych, rachunków korekt uproszczonych, PZ/PE, PWWz, PWMm, MMz, PWId, MMw), PKosztowych (tylko przypadku tworzenia faktury korekty do paragonu).
    ///  Dokument wystawiany jest bez NRSP i od dostawców. Tworzenie pozycji zmienia aktualny VATu - VAT powstaje. Tworzenie pozycji wpływa na stan magazynowy.
    ///  Należy pamiętać, że tworzenie dokumentu księgującego środki pieniężne (w tym kompensat) wymaga uprzedniej rejestracji rachunku bankowego na danym roku dla operacji, którym przypisany jest charakter oraz rachunek bankowy.
	/// </summary> 
	/// <param name="documentIssue">Model dokumentu ksffującego środki pieniężne.</param> 
	/// <returns> Lista komunikatów walidacyjnych </returns>
	[HttpPatch]
	[WebApiRoute("NewSaleInvoice", isScopedToApiController: true, includeControllerNameInRoute: true)]
	[ValidateModelState]
	[SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
	[SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
    [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku. " +
                                                             "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
	public virtual IHttpActionResult Validate([FromBody] SaleInvoiceDocumentIssue documentIssue)
	{
		// PATCH on NewSaleInvoice validates only. Findings return with 200, and just a missing
		// year or contractor turns into 404.
		try
		{
			// walidacja dokumentu
			var documentMessages = this.documentService.Validate(documentIssue);

			// zwracamy kod 200
			return Ok(documentMessages);
		}
        catch (YearNotFoundException ex)
        {
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ContractorNotFoundException ex)
        {
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ModelStateIsInvalidException ex)
		{
			this.logService.Error($"{Request.RequestUri}{Environment.NewLine}{this.ToString(ex.ModelState)}");
			return BadRequest(ex.Message, ex.ModelState);
		}
	}

	#endregion // SaleInvoice

	#region PurchaseInvoice

	/// <summary> 
	///  Wystawienie dokumentu zakupowego na podstawie parametrów biznesowych.
	///  Funkcja służy do obsługi dokumentów zakupowych (Faktur zakupu, faktur korekt zakupu), PKosztowych.
    ///  Dokument wystawiany jest bez NRSP. Tworzenie pozycji zmienia aktualny VATu - VAT powstaje. Tworzenie pozycji wpływa na stan magazynowy.
    ///  Należy pamiętać, że tworzenie dokumentu księgującego środki pieniężne (w tym kompensat) wymaga uprzedniej rejestracji rachunku bankowego na danym roku dla operacji, którym przypisany jest charakter oraz rachunek bankowy.
	/// </summary> 
	/// <param name="documentIssue">Model dokumentu ksffującego środki pieniężne.</param> 
	/// <returns> Wystawiony dokument </returns>
	[HttpPost]
	[WebApiRoute("NewPurchaseInvoice", isScopedToApiController: true, includeControllerNameInRoute: true)]
	[ValidateModelState]
	[SwaggerResponse(HttpStatusCode.Created, Type = typeof(Document))]
	[SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
    [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. " +
        "W przypadku gdy nie odnaleziono żądanego roku. " +
        "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
	public virtual IHttpActionResult AddNew([FromBody] PurchaseInvoiceDocumentIssue documentIssue)
	{
		// Purchase invoices use the same save, read-back and 201 flow. The catch list matches the
		// sale invoice action.
		try
		{
			// wystawienie dokumentu
			var documentIdentifier = this.documentService.SaveNew(documentIssue);

			// pobranie dokumentu
			var wyst = this.documentService.GetDocument(documentIdentifier);

			// zwracamy wystawiony dokument
			return Created(this.Url.Link("DefaultApi", new { controller = "FKDocuments", action = "Get", id = documentIdentifier.Id, yearid = documentIdentifier.YearId }), wyst);
		}
		catch (DocumentNotFoundException ex)
		{
			// A DocumentNotFoundException from saving or from reading back both land here as 404.
			this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
			return NotFound(ex.Message);
		}
		catch (YearNotFoundException ex)
        {
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ContractorNotFoundException ex)
        {
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ModelStateIsInvalidException ex)
		{
			this.logService.Error($"{Request.RequestUri}{Environment.NewLine}{this.ToString(ex.ModelState)}");
			return BadRequest(ex.Message, ex.ModelState);
		}
	}

	/// <summary> 
	///  Walidacja dokumentu na podstawie parametrów biznesowych.
	///  Funkcja służy do obsługi dokumentów zakupowych (Faktur zakupu, faktur korekt zakupu), PKosztowych.
    ///  Dokument wystawiany jest bez NRSP. Tworzenie pozycji zmienia aktualny VATu - VAT powstaje. Tworzenie pozycji wpływa na stan magazynowy.
    ///  Należy pamiętać, że tworzenie dokumentu księgującego środki pieniężne (w tym kompensat) wymaga uprzedniej rejestracji rachunku bankowego na danym roku dla operacji, którym przypisany jest charakter oraz rachunek bankowy.
	/// </summary> 
	/// <param name="documentIssue">Model dokumentu ksffującego środki pieniężne.</param> 
	/// <returns> Lista komunikatów walidacyjnych </returns>
	[HttpPatch]
	[WebApiRoute("NewPurchaseInvoice", isScopedToApiController: true, includeControllerNameInRoute: true)]
	[ValidateModelState]
	[SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
	[SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
    [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku. " +
                                                             "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
	public virtual IHttpActionResult Validate([FromBody] PurchaseInvoiceDocumentIssue documentIssue)
	{
		// PATCH on NewPurchaseInvoice validates only. The catch list matches the sale invoice
		// validation, so DocumentNotFoundException is not mapped.
		try
		{
			// walidacja dokumentu
			var documentMessages = this.documentService.Validate(documentIssue);

			// zwracamy kod 200
			return Ok(documentMessages);
		}
        catch (YearNotFoundException ex)
        {
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ContractorNotFoundException ex)
        {
            this.messageBus.SendMessage(enumMessageType.Error, $"{Request.RequestUri}{Environment.NewLine}{ex.Message}");
            return NotFound(ex.Message);
        }
		catch (ModelStateIsInvalidException ex)
		{
			// The invalid model is logged with its full state text and returned as 400.
			this.logService.Error($"{Request.RequestUri}{Environment.NewLine}{this.ToString(ex.ModelState)}");
			return BadRequest(ex.Message, ex.ModelState);
		}
	}                

	#endregion // PurchaseInvoice        
}
