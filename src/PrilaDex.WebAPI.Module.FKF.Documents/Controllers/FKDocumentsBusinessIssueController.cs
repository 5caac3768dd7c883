/*
 * Exposes four HTTP POST endpoints that create accounting documents from a business issue payload,
 * one for each document character: sale invoice, sale invoice correction, purchase invoice and
 * purchase invoice correction. Every endpoint only forwards the payload and its fixed character to
 * the private AddNew, so the save, the read-back and the error mapping live in one place. AddNew
 * asks the business service to save the document and reads the stored document back through the
 * document service. It then answers 201 Created with a link to the Get action of the FKDocuments
 * controller. Known domain exceptions become 409, 400 or 404 results, and each is first reported
 * to the message bus or the log service.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Web.Http;
using Asp.Versioning;
using AutoMapper;
using PrilaDex.WebAPI.Attributes;
using PrilaDex.WebAPI.Base.Interfaces;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Business;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Common.Extensions;
using PrilaDex.WebAPI.Module.FKF.Common.Helpers;
using PrilaDex.WebAPI.Module.FKF.Documents.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using Swashbuckle.Swagger.Annotations;
using DocumentViewModel = PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Document;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers
{
    /// <summary>
    ///     Kontroler usług dla faktur.
    /// </summary>
    [AuthorizeSession]
    [ExceptionLogHandling]
    [ControllerName("FKDocumentsBussinessIssue")]
    [ApiVersion(2025.1)]
    [ApiVersion(2025.2)]
    [ApiVersion(2026.0)]
    public class FKDocumentsBusinessIssueController : AdvancedApiController
    {
        /// <summary>
        /// Performs the save in AddNew and returns the identifier of the new document, with Id and
        /// YearId. Its exceptions drive most of the error mapping below.
        /// </summary>
        private readonly IDocumentBusinessService documentBusinessService;

        /// <summary>
        /// Used only after a successful save, to load the stored document that becomes the body of
        /// the 201 response.
        /// </summary>
        private readonly IDocumentService documentService;

        /// <summary>
        /// Receives an entry only for an invalid model, holding the request URI and the model state
        /// errors. The other handled failures go to the message bus instead.
        /// </summary>
        private readonly ILogService logService;

        /// <summary>
        /// Gets an Info message for every handled conflict and not-found case, so these expected
        /// failures are reported at Info level rather than logged as errors.
        /// </summary>
        private readonly IMessageBus messageBus;

        /// <summary>
        ///     Kontruktor kontrolera usług dokumentów księgowych.
        /// </summary>
        /// <param name="messageBus"></param>
        /// <param name="logService"></param>
        /// <param name="documentService"></param>
        /// <param name="documentBusinessService"></param>
        public FKDocumentsBusinessIssueController(IMessageBus messageBus, ILogService logService, IDocumentService documentService,
            IDocumentBusinessService documentBusinessService)
        {
            // None of the four dependencies is checked for null here, so a null one surfaces only
            // when AddNew first uses it.
            this.messageBus = messageBus;
            this.logService = logService;
            this.documentService = documentService;
            this.documentBusinessService = documentBusinessService;
        }

        /// <summary>
        ///     Dodanie nowego dokumentu.
        /// </summary>
        /// <param name="documentIssue">Ładunek do wystawienia dokumentu.</param>
        /// <param name="character">Znak definiujący rodzaj dokumentu.</param>
        /// <returns>Nowy dokument.</returns>
        private IHttpActionResult AddNew(BusinessDocumentIssue documentIssue, enumFKDocumentCharacter character)
        {
            // Shared handler for the fourteen not-found exceptions below. It reports the request
            // URI and the exception message as an Info message, then answers 404 with that
            // message. Being local, it uses the Request and messageBus of the current call.
            IHttpActionResult NotFound(Exception exc)
            {
                // The text is the request URI, a line break, then the exception message. For
                // example, the called NewPurchaseInvoice URI is on the first line and the
                // not-found message on the second. The conflict handlers use the same layout.
                messageBus.SendMessage(enumMessageType.Info,
                    string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exc.Message));
                // The base prefix is needed because the local function has the same name. It sends
                // the call to the inherited NotFound overload, whose message becomes the 404 body.
                return base.NotFound(exc.Message);
            }

            // Both service calls run in order inside the try, so an exception from either the save
            // or the read-back is mapped by the same catches. Exceptions of any type not listed
            // below are not caught here and leave the method.
            try
            {
                // The character argument is all that distinguishes the four endpoints, and the
                // payload is passed on unchanged. The returned identifier holds both Id and
                // YearId, and both are needed to locate the document afterwards.
                var documentIdentifier = documentBusinessService.SaveNew(documentIssue, character);

                // Reads back the saved document instead of echoing the payload, so the response
                // body shows the document as stored. If this call throws, the save has already
                // happened and nothing in this method undoes it.
                var document = documentService.GetDocument(documentIdentifier);

                // Created sets the Location from the DefaultApi route with controller FKDocuments
                // and action Get, taking id and yearId from the saved identifier. For example, id
                // 15 and yearId 3 give a link to that Get action with those two values. The
                // read-back document is the body.
                return Created(Url.Link("DefaultApi",
                    new
                    {
                        controller = "FKDocuments",
                        action = nameof(FKDocumentsController.Get),
                        id = documentIdentifier.Id,
                        yearId = documentIdentifier.YearId
                    }), document);
            }
            catch (RecordAnalyticsExceededException exc)
            {
                // The analytics limit of an entry was exceeded, so this is reported as Info and
                // answered with 409 Conflict carrying the exception message.
                messageBus.SendMessage(enumMessageType.Info,
                    string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exc.Message));
                return Conflict(exc.Message);
            }
            catch (FkSettingNotUniqueException exc)
            {
                // Non-unique FK settings are handled the same way as the analytics limit: an Info
                // message, then 409.
                messageBus.SendMessage(enumMessageType.Info,
                    string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exc.Message));
                return Conflict(exc.Message);
            }
            catch (ModelStateIsInvalidException exc)
            {
                // Unlike every other case, this goes to the log service as an error.
                // ToString(exc.ModelState) supplies the text of the model state errors in place of
                // the exception message.
                logService.Error(string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine,
                    ToString(exc.ModelState)));
                // The 400 result carries both the exception message and the model state, so the
                // client sees which fields failed.
                return BadRequest(exc.Message, exc.ModelState);
            }
            catch (ProductTypePositionNotFoundException exc)
            {
                // From here on, every catch delegates to the local NotFound. All of them therefore
                // produce the same Info message and a 404 whose body is the exception message.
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
                // This may come from the save or from GetDocument, since both run inside the try.
                return NotFound(exc);
            }
            catch (YearNotFoundException exc)
            {
                // A missing accounting year is answered with 404, like the dictionary and position
                // lookups, not with 400.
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
                // This is the last handled case. After it, the only outcomes of AddNew are 201,
                // 409, 400 or 404, or an exception that propagates to the caller.
                return NotFound(exc);
            }
        }

        /// <summary>
        ///     Tworzenie nowego dokumentu.
        /// </summary>
        /// <param name="documentIssue">Ładunek do utworzenia dokmentu.</param>
        /// <returns>Nowy dokument.</returns>
        [HttpPost,
         WebApiRoute("NewSaleInvoice", false, true),
         WebApiRoute("NewSaleInvoice", true, true),
         SwaggerResponse(HttpStatusCode.Created,
             Type = typeof(DocumentViewModel)),
         SwaggerResponse(HttpStatusCode.Conflict,
             "W przypadku przekoroczenia limitu analityk w zapisie. " + "W przypadku braku unikalności ustawień FK."),
         SwaggerResponse(HttpStatusCode.BadRequest, "W przypadku gdy model jest niepoprawny."),
         SwaggerResponse(HttpStatusCode.NotFound, "Nie odnaleziono pozycji rodzaju towaru. " +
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
                                                  "Nie odnaleziono wymiaru."),
         ValidateModelState]
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public virtual IHttpActionResult NewSaleInvoice([FromBody] BusinessDocumentIssue documentIssue)
        {
            // Fixes the character to SaleInvoice. The two WebApiRoute attributes register the same
            // action name twice with different flag values, and both lead to this method.
            return AddNew(documentIssue, enumFKDocumentCharacter.SaleInvoice);
        }

        /// <summary>
        ///     Tworzenie nowego dokumentu.
        /// </summary>
        /// <param name="documentIssue">Ładunek do utworzenia dokmentu.</param>
        /// <returns>Nowy dokument.</returns>
        [HttpPost,
         WebApiRoute("NewSaleInvoiceCorrection", false, true),
         WebApiRoute("NewSaleInvoiceCorrection", true, true),
         SwaggerResponse(HttpStatusCode.Created,
             Type = typeof(DocumentViewModel)),
         SwaggerResponse(HttpStatusCode.Conflict,
             "W przypadku przekoroczenia limitu analityk w zapisie. " + "W przypadku braku unikalności ustawień FK."),
         SwaggerResponse(HttpStatusCode.BadRequest, "W przypadku gdy model jest niepoprawny."),
         SwaggerResponse(HttpStatusCode.NotFound, "Nie odnaleziono pozycji rodzaju towaru. " +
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
                                                  "Nie odnaleziono wymiaru."),
         ValidateModelState]
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public virtual IHttpActionResult NewSaleInvoiceCorrection([FromBody] BusinessDocumentIssue documentIssue)
        {
            // Same flow as NewSaleInvoice, with only the character changed to
            // SaleInvoiceCorrection. The Swagger responses above list the same status codes
            // because all four endpoints share AddNew.
            return AddNew(documentIssue, enumFKDocumentCharacter.SaleInvoiceCorrection);
        }

        /// <summary>
        ///     Tworzenie nowego dokumentu.
        /// </summary>
        /// <param name="documentIssue">Ładunek do utworzenia dokmentu.</param>
        /// <returns>Nowy dokument.</returns>
        [HttpPost,
         WebApiRoute("NewPurchaseInvoice", false, true),
         WebApiRoute("NewPurchaseInvoice", true, true),
         SwaggerResponse(HttpStatusCode.Created,
             Type = typeof(DocumentViewModel)),
         SwaggerResponse(HttpStatusCode.Conflict,
             "W przypadku przekoroczenia limitu analityk w zapisie. " + "W przypadku braku unikalności ustawień FK."),
         SwaggerResponse(HttpStatusCode.BadRequest, "W przypadku gdy model jest niepoprawny."),
         SwaggerResponse(HttpStatusCode.NotFound, "Nie odnaleziono pozycji rodzaju towaru. " +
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
                                                  "Nie odnaleziono wymiaru."),
         ValidateModelState]
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public virtual IHttpActionResult NewPurchaseInvoice([FromBody] BusinessDocumentIssue documentIssue)
        {
            // Purchase side: the payload is the same BusinessDocumentIssue, and only the character
            // passed to SaveNew changes, to PurchaseInvoice.
            return AddNew(documentIssue, enumFKDocumentCharacter.PurchaseInvoice);
        }

        /// <summary>
        ///     Tworzenie nowego dokumentu.
        /// </summary>
        /// <param name="documentIssue">Ładunek do utworzenia dokmentu.</param>
        /// <returns>Nowy dokument.</returns>
        [HttpPost,
         WebApiRoute("NewPurchaseInvoiceCorrection", false, true),
         WebApiRoute("NewPurchaseInvoiceCorrection", true, true),
         SwaggerResponse(HttpStatusCode.Created,
             Type = typeof(DocumentViewModel)),
         SwaggerResponse(HttpStatusCode.Conflict,
             "W przypadku przekoroczenia limitu analityk w zapisie. " + "W przypadku braku unikalności ustawień FK."),
         SwaggerResponse(HttpStatusCode.BadRequest, "W przypadku gdy model jest niepoprawny."),
         SwaggerResponse(HttpStatusCode.NotFound, "Nie odnaleziono pozycji rodzaju towaru. " +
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
                                                  "Nie odnaleziono wymiaru."),
         ValidateModelState]
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public virtual IHttpActionResult NewPurchaseInvoiceCorrection([FromBody] BusinessDocumentIssue documentIssue)
        {
            // Like the other endpoints it is virtual, but AddNew is private. An override in a
            // derived controller therefore cannot reuse this save and error mapping and must
            // provide its own.
            return AddNew(documentIssue, enumFKDocumentCharacter.PurchaseInvoiceCorrection);
        }
    }
}
