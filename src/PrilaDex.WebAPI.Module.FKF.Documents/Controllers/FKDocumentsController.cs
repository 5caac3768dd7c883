/*
 * Exposes read-only HTTP endpoints over accounting documents, where every action is an HTTP GET
 * that forwards its arguments to the injected document service and wraps the result in a 200
 * response. Parameterised actions catch the service's known exception types and turn each one into
 * a 400 or 404 response. Before responding, they record the request URI and the exception message.
 * Expected lookup and validation failures go to the message bus as Information. Invalid model
 * state goes to the log service as Error, together with the model state errors. The three list
 * sources (buffer, accounting books, schemes) share one pattern: check the date range first, then
 * query the service for that source.
 */
using Asp.Versioning;
using AutoMapper;
using PrilaDex.WebAPI.Attributes;
using PrilaDex.WebAPI.Base.Interfaces;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Interface.Extensions;
using PrilaDex.WebAPI.Interface.FKF.Documents.Interfaces;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Interface.ViewModels;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Common.Helpers;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Net;
using System.Web.Http;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers
{
    /// <summary>
    /// These class-level attributes apply to every action below. The ApiVersion attributes declare
    /// the three API versions this controller serves. Any exception type that an action does not
    /// catch leaves the action unchanged and is not turned into a response here.
    /// </summary>
    [AuthorizeSession]
    [ExceptionLogHandling]
    [ApiVersion(2025.1)]
    [ApiVersion(2025.2)]
    [ApiVersion(2026.0)]
    [ControllerName("FKDocuments")]
    public class FKDocumentsController : AdvancedApiController, IFKDocumentsController
    {
        /// <summary>
        /// Receives the Information messages that are sent when a request fails for an expected
        /// reason, such as a missing document, year or contractor, a bad date range or a bad
        /// parameter.
        /// </summary>
        private readonly IMessageBus _messageBus;
        /// <summary>
        /// Used only for model-state failures, which are written as Error entries instead of
        /// messages on the bus.
        /// </summary>
        private readonly ILogService _logService;
        /// <summary>
        /// The single source of data for every action. The controller holds no state of its own
        /// besides these four injected references.
        /// </summary>
        private readonly IDocumentService _documentService;
        /// <summary>
        /// Used only by GetV2, to turn the service's document into the DocumentV2 shape.
        /// </summary>
        private readonly IMapper _mapper;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public FKDocumentsController(IMessageBus messageBus, ILogService logService, IDocumentService documentService, IMapper mapper)
        {
            // The dependencies are stored without null checks, so a missing dependency shows up
            // only when an action first uses it.
            _messageBus = messageBus;
            _logService = logService;
            _documentService = documentService;
            _mapper = mapper;
        }

        /// <summary>
        /// Pobiera listę dokumentów.
        /// </summary>
        [HttpGet]
        [WebApiRoute]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentListElement>))]
        public virtual IHttpActionResult Get()
        {
            // The parameterless overload has no try block, so any exception from the service
            // passes straight out of the action.
            var documents = _documentService.GetDocumentList();
            return Ok(documents);
        }

        /// <summary>
        /// Metoda służy do pobierania pojedynczego obiektu głównego opisanego 
        /// poprzez własność [enumDocumentType] z wyliczenia [enumDocumentSource] o indeksie [id].
        /// </summary>
        /// <remarks>
        /// <p>Uwaga!: Metoda jest dostępna wyłącznie w przypadku posiadania pełnej licencji na moduł księgowy.</p>
        /// Endpointy:
        /// <ul>
        /// <li><b>{serwer}/api/FKDocuments/{id}/{yearId}</b></li>
        /// <li><b>{serwer}/api/FKDocuments</b>?id={xx}&yearId={yy}</li>
        /// </ul>
        /// </remarks>
        [HttpGet]
        [WebApiRoute(false, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(Document))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. W przypadku gdy nie odnaleziono żądanego roku.")]
        public virtual IHttpActionResult Get(int id, int yearId)
        {
            // The three catch blocks map lookup failures to 404 and model-state failures to 400.
            // Any other exception propagates.
            try
            {
                // A document is addressed by the pair of its id and its year. The same id in a
                // different yearId is a different request.
                var documentIdentifier = new DocumentIdentifier(id, yearId);
                var document = _documentService.GetDocument(documentIdentifier);

                // The service's object is returned as it is, with no mapping. Compare GetV2, which
                // maps it to DocumentV2 first.
                return Ok(document);
            }
            catch (DocumentNotFoundException exception)
            {
                // The message has three parts: the request URI, a line break, and the exception
                // text. The same exception text also becomes the body of the NotFound response.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
            catch (YearNotFoundException exception)
            {
                // A missing year is reported the same way as a missing document, so the client
                // gets NotFound in both cases and only the message tells them apart.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
            catch (ModelStateIsInvalidException exception)
            {
                // Only this failure goes to the log service as an Error. ToString(ModelState)
                // flattens the validation errors into the log entry, and the full ModelState is
                // sent back with the BadRequest.
                _logService.Error(string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, ToString(exception.ModelState)));
                return BadRequest(exception.Message, exception.ModelState);
            }
        }

        /// <summary>
        /// Metoda służy do pobierania pojedynczego obiektu głównego opisanego 
        /// poprzez własność [enumDocumentType] z wyliczenia [enumDocumentSource] o indeksie [id].
        /// </summary>
        /// <remarks>
        /// <p>Uwaga!: Metoda jest dostępna wyłącznie w przypadku posiadania pełnej licencji na moduł księgowy.</p>
        /// Endpointy:
        /// <ul>
        /// <li><b>{serwer}/api/FKDocuments/{id}/{yearId}</b></li>
        /// <li><b>{serwer}/api/v2/FKDocuments</b>?id={xx}&yearId={yy}</li>
        /// </ul>
        /// </remarks>
        [HttpGet]
        [WebApiRoute("{id:int}/{yearId:int}", true, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(DocumentV2))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. W przypadku gdy nie odnaleziono żądanego roku. W przypadku gdy model jest niepoprawny.")]
        public virtual IHttpActionResult GetV2(int id, int yearId)
        {
            // The lookup is the same as in Get(id, yearId), but the error mapping differs. Here a
            // missing document or year gives 400 instead of 404, which matches the Swagger
            // attributes on this action.
            try
            {
                var documentIdentifier = new DocumentIdentifier(id, yearId);
                var document = _documentService.GetDocument(documentIdentifier);

                // Mapping runs only after the lookup succeeds. An exception thrown by the mapper
                // is not one of the caught types, so it propagates.
                var result = _mapper.Map<DocumentV2>(document);

                return Ok(result);
            }
            catch (Exception exception) when (exception is DocumentNotFoundException || exception is YearNotFoundException)
            {
                // The exception filter lets one block handle both lookup exceptions. For example,
                // a yearId with no matching year raises YearNotFoundException, which is reported
                // here and answered with BadRequest and the exception message.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return BadRequest(exception.Message);
            }
            catch (ModelStateIsInvalidException exception)
            {
                // This is handled the same way as in Get(id, yearId): an Error log entry with the
                // flattened model state, and a BadRequest that carries the model state.
                _logService.Error(string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, ToString(exception.ModelState)));
                return BadRequest(exception.Message, exception.ModelState);
            }
        }

        /// <summary>
        /// Metoda służy do pobierania pojedynczego obiektu głównego opisanego 
        /// poprzez własność [enumDocumentType] z wyliczenia [enumDocumentSource] o indeksie [id].
        /// </summary>
        /// <remarks>
        /// <p>Uwaga!: Listę dokumentów filtruje się podając zakres dat.</p>
        /// Endpointy:
        /// <ul>
        /// <li><b>{serwer}/api/FKDocuments/Buffer/{dateFrom}/{dateTo}</b></li>
        /// <li><b>{serwer}/api/FKDocuments/Buffer/{yearId}/{dateFrom}/{dateTo}</b></li>
        /// <li><b>{serwer}/api/FKDocuments/Buffer</b>?dateFrom={xx}&dateTo={yy}</li>
        /// <li><b>{serwer}/api/FKDocuments/Buffer</b>?yearId={zz}&dateFrom={xx}&dateTo={yy}</li>
        /// </ul>
        /// </remarks>
        [HttpGet]
        [WebApiRoute("Buffer", false, true)]
        [WebApiRoute("Buffer/{yearId:int}/{dateFrom:datetime?}/{dateTo:datetime?}", true, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentListElement>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy wartość parametru [dateFrom] jest większa niż większa niż wartość parametru [dateTo]")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku.")]
        public virtual IHttpActionResult GetFromBuffer(int yearId, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            // The range check is inside the try, so its exceptions are mapped to responses just
            // like the service's exceptions.
            try
            {
                // The service receives dates.DateFrom and dates.DateTo, not the raw arguments.
                // Whatever the check returns for omitted (null) dates is what filters the list.
                var dates = ValidateDateRange(dateFrom, dateTo);
                // The source is fixed to Buffer for this route. The same service overload, with a
                // different enum value, serves the accounting-books and schemes actions.
                var documents = _documentService.GetDocumentList(yearId, Interface.Enums.enumDocumentSource.Buffer, dates.DateFrom, dates.DateTo);

                return Ok(documents);
            }
            catch (InvalidDateRangeException exception)
            {
                // A range whose dateFrom is later than dateTo is answered with BadRequest carrying
                // the exception message, as the Swagger attribute states.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return BadRequest(exception.Message);
            }
            catch (ArgumentOutOfRangeException exception)
            {
                // ArgumentOutOfRangeException, whether it comes from the range check or from the
                // service, also becomes BadRequest rather than an unhandled error.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return BadRequest(exception.Message);
            }
            catch (YearNotFoundException exception)
            {
                // An unknown yearId gives NotFound. The date checks run first, so a request with
                // both a bad range and an unknown year is answered with BadRequest.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
        }

        /// <summary>
        /// Metoda służy do pobierania pojedynczego obiektu głównego opisanego 
        /// poprzez własność [enumDocumentType] z wyliczenia [enumDocumentSource] o indeksie [id].
        /// </summary>
        /// <remarks>
        /// <p>Uwaga!: Metoda jest dostępna wyłącznie w przypadku posiadania pełnej licencji na moduł księgowy.</p>
        /// <p>Uwaga!: Listę dokumentów filtruje się podając zakres dat.</p>
        /// Endpointy:
        /// <ul>
        /// <li><b>{serwer}/api/FKDocuments/AccountingBooks/{dateFrom}/{dateTo}</b></li>
        /// <li><b>{serwer}/api/FKDocuments/AccountingBooks/{yearId}/{dateFrom}/{dateTo}</b></li>
        /// <li><b>{serwer}/api/FKDocuments/AccountingBooks</b>?dateFrom={xx}&dateTo={yy}</li>
        /// <li><b>{serwer}/api/FKDocuments/AccountingBooks</b>?yearId={zz}&dateFrom={xx}&dateTo={yy}</li>
        /// </ul>
        /// </remarks>
        [HttpGet]
        [WebApiRoute("AccountingBooks", false, true)]
        [WebApiRoute("AccountingBooks/{yearId:int}/{dateFrom:datetime?}/{dateTo:datetime?}", true, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentListElement>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy wartość parametru [dateFrom] jest większa niż większa niż wartość parametru [dateTo]")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku.")]
        public virtual IHttpActionResult GetFromAccountingBooks(int yearId, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            // This has the same structure and error mapping as GetFromBuffer(yearId, ...). Only
            // the source passed to the service differs.
            try
            {
                var dates = ValidateDateRange(dateFrom, dateTo);
                // The AccountingBook source is chosen for the AccountingBooks route.
                var documents = _documentService.GetDocumentList(yearId, Interface.Enums.enumDocumentSource.AccountingBook, dates.DateFrom, dates.DateTo);

                return Ok(documents);
            }
            catch (InvalidDateRangeException exception)
            {
                // The error responses match the buffer variant: BadRequest for range problems and
                // NotFound for an unknown year.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return BadRequest(exception.Message);
            }
            catch (ArgumentOutOfRangeException exception)
            {
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return BadRequest(exception.Message);
            }
            catch (YearNotFoundException exception)
            {
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
        }

        /// <summary>
        /// Metoda służy do pobierania pojedynczego obiektu głównego opisanego 
        /// poprzez własność [enumDocumentType] z wyliczenia [enumDocumentSource] o indeksie [id].
        /// </summary>
        /// <remarks>
        /// <p>Uwaga!: Listę dokumentów filtruje się podając zakres dat.</p>
        /// Endpointy:
        /// <ul>
        /// <li><b>{serwer}/api/FKDocuments/Schemes/{dateFrom}/{dateTo}</b></li>
        /// <li><b>{serwer}/api/FKDocuments/Schemes/{yearId}/{dateFrom}/{dateTo}</b></li>
        /// <li><b>{serwer}/api/FKDocuments/Schemes</b>?dateFrom={xx}&dateTo={yy}</li>
        /// <li><b>{serwer}/api/FKDocuments/Schemes</b>?yearId={zz}&dateFrom={xx}&dateTo={yy}</li>
        /// </ul>
        /// </remarks>
        [HttpGet]
        [WebApiRoute("Schemes", false, true)]
        [WebApiRoute("Schemes/{yearId:int}/{dateFrom:datetime?}/{dateTo:datetime?}", true, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentListElement>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy wartość parametru [dateFrom] jest większa niż większa niż wartość parametru [dateTo]")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku.")]
        public virtual IHttpActionResult GetFromSchemes(int yearId, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            // This has the same flow as the other date-range list actions.
            try
            {
                var dates = ValidateDateRange(dateFrom, dateTo);
                // The Schemes route maps to the InterimSchema source value. The route name and the
                // enum name differ, so keep them paired when renaming either one.
                var documents = _documentService.GetDocumentList(yearId, Interface.Enums.enumDocumentSource.InterimSchema, dates.DateFrom, dates.DateTo);

                return Ok(documents);
            }
            catch (InvalidDateRangeException exception)
            {
                // The mapping is the same as in the other list actions: the message bus gets an
                // Information entry and the caller gets BadRequest.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return BadRequest(exception.Message);
            }
            catch (ArgumentOutOfRangeException exception)
            {
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return BadRequest(exception.Message);
            }
            catch (YearNotFoundException exception)
            {
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
        }

        /// <summary>
        /// Metoda służy do pobierania pojedynczego obiektu głównego opisanego 
        /// poprzez własność [enumDocumentType] z wyliczenia [enumDocumentSource] o indeksie [id].
        /// </summary>
        /// <remarks>
        /// <p>Uwaga!: Listę dokumentów filtruje się podając klucz kontrahenta oraz zakres dat.</p>
        /// Endpointy:
        /// <ul>
        /// <li><b>{serwer}/api/FKDocuments/Buffer/{contractorKey}/{dateFrom}/{dateTo}</b></li>
        /// <li><b>{serwer}/api/FKDocuments/Buffer/{yearId}/{contractorKey}/{dateFrom}/{dateTo}</b></li>
        /// <li><b>{serwer}/api/FKDocuments/Buffer</b>?contractorKey={zz}&dateFrom={xx}&dateTo={yy}</li>
        /// <li><b>{serwer}/api/FKDocuments/Buffer</b>?yearId={i}&contractorKey={ii}&dateFrom={iii}&dateTo={iv}</li>
        /// </ul>
        /// </remarks>
        [HttpGet]
        [WebApiRoute("Buffer", false, true)]
        [WebApiRoute("Buffer/{yearId:int}/{contractorPosition:int}/{dateFrom:datetime?}/{dateTo:datetime?}", true, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentListElement>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy wartość parametru [dateFrom] jest większa niż większa niż wartość parametru [dateTo]")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku. W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        public virtual IHttpActionResult GetFromBuffer(int yearId, int contractorPosition, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            // This overload adds a contractor filter. The extra catch handles a contractor that
            // the service cannot find.
            try
            {
                var dates = ValidateDateRange(dateFrom, dateTo);
                // Filtering by contractor uses a different service method, which takes the integer
                // contractorPosition between the source and the dates.
                var documents = _documentService.GetDocumentListByContractorPosition(yearId, Interface.Enums.enumDocumentSource.Buffer, contractorPosition, dates.DateFrom, dates.DateTo);

                return Ok(documents);
            }
            catch (InvalidDateRangeException exception)
            {
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return BadRequest(exception.Message);
            }
            catch (ArgumentOutOfRangeException exception)
            {
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return BadRequest(exception.Message);
            }
            catch (YearNotFoundException exception)
            {
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
            catch (ContractorNotFoundException exception)
            {
                // An unknown contractorPosition gives NotFound, the same status as an unknown
                // year. Only the message distinguishes the two.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
        }

        /// <summary>
        /// Metoda służy do pobierania pojedynczego obiektu głównego opisanego 
        /// poprzez własność [enumDocumentType] z wyliczenia [enumDocumentSource] o indeksie [id].
        /// </summary>
        /// <remarks>
        /// <p>Uwaga!: Metoda jest dostępna wyłącznie w przypadku posiadania pełnej licencji na moduł księgowy.</p>
        /// <p>Uwaga!: Listę dokumentów filtruje się podając klucz kontrahenta oraz zakres dat.</p>
        /// Endpointy:
        /// <ul>
        /// <li><b>{serwer}/api/FKDocuments/AccountingBooks/{contractorKey}/{dateFrom}/{dateTo}</b></li>
        /// <li><b>{serwer}/api/FKDocuments/AccountingBooks/{yearId}/{contractorKey}/{dateFrom}/{dateTo}</b></li>
        /// <li><b>{serwer}/api/FKDocuments/AccountingBooks</b>?contractorKey={zz}&dateFrom={xx}&dateTo={yy}</li>
        /// <li><b>{serwer}/api/FKDocuments/AccountingBooks</b>?yearId={zz}&contractorKey={i}&dateFrom={ii}&dateTo={iii}</li>
        /// </ul>
        /// </remarks>
        [HttpGet]
        [WebApiRoute("AccountingBooks", false, true)]
        [WebApiRoute("AccountingBooks/{yearId:int}/{contractorPosition:int}/{dateFrom:datetime?}/{dateTo:datetime?}", true, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentListElement>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy wartość parametru [dateFrom] jest większa niż większa niż wartość parametru [dateTo]")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku. W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        public virtual IHttpActionResult GetFromAccountingBooks(int yearId, int contractorPosition, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            // This is the contractor-filtered variant for the AccountingBook source, with the same
            // catch order as the buffer one.
            try
            {
                var dates = ValidateDateRange(dateFrom, dateTo);
                // The source is AccountingBook, filtered by contractorPosition and by the checked
                // date range.
                var documents = _documentService.GetDocumentListByContractorPosition(yearId, Interface.Enums.enumDocumentSource.AccountingBook, contractorPosition, dates.DateFrom, dates.DateTo);

                return Ok(documents);
            }
            catch (InvalidDateRangeException exception)
            {
                // BadRequest for an invalid date range, as in every date-range action.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return BadRequest(exception.Message);
            }
            catch (ArgumentOutOfRangeException exception)
            {
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return BadRequest(exception.Message);
            }
            catch (YearNotFoundException exception)
            {
                // NotFound for an unknown year.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
            catch (ContractorNotFoundException exception)
            {
                // NotFound for an unknown contractor.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
        }

        /// <summary>
        /// Metoda służy do pobierania pojedynczego obiektu głównego opisanego 
        /// poprzez własność [enumDocumentType] z wyliczenia [enumDocumentSource] o indeksie [id].
        /// </summary>
        /// <remarks>
        /// <p>Uwaga!: Listę dokumentów filtruje się podając klucz kontrahenta oraz zakres dat.</p>
        /// Endpointy:
        /// <ul>
        /// <li><b>{serwer}/api/FKDocuments/Schemes/{contractorKey}/{dateFrom}/{dateTo}</b></li>
        /// <li><b>{serwer}/api/FKDocuments/Schemes/{yearId}/{contractorKey}/{dateFrom}/{dateTo}</b></li>
        /// <li><b>{serwer}/api/FKDocuments/Schemes</b>?contractorKey={zz}&dateFrom={xx}&dateTo={yy}</li>
        /// <li><b>{serwer}/api/FKDocuments/Schemes</b>?yearId={zz}&contractorKey={i}&dateFrom={ii}&dateTo={iii}</li>
        /// </ul>
        /// </remarks>
        [HttpGet]
        [WebApiRoute("Schemes", false, true)]
        [WebApiRoute("Schemes/{yearId:int}/{contractorPosition:int}/{dateFrom:datetime?}/{dateTo:datetime?}", true, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentListElement>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy wartość parametru [dateFrom] jest większa niż większa niż wartość parametru [dateTo]")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku. W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        public virtual IHttpActionResult GetFromSchemes(int yearId, int contractorPosition, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            // This is the contractor-filtered variant for the schemes route, which queries the
            // InterimSchema source.
            try
            {
                var dates = ValidateDateRange(dateFrom, dateTo);
                // The route says Schemes while the service receives InterimSchema, the same
                // pairing as in the unfiltered schemes action.
                var documents = _documentService.GetDocumentListByContractorPosition(yearId, Interface.Enums.enumDocumentSource.InterimSchema, contractorPosition, dates.DateFrom, dates.DateTo);

                return Ok(documents);
            }
            catch (InvalidDateRangeException exception)
            {
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return BadRequest(exception.Message);
            }
            catch (ArgumentOutOfRangeException exception)
            {
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return BadRequest(exception.Message);
            }
            catch (YearNotFoundException exception)
            {
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
            catch (ContractorNotFoundException exception)
            {
                // A missing contractor is reported on the bus and answered with NotFound, like the
                // other contractor-filtered actions.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
        }

        /// <summary>
        /// Metoda służy do pobierania zestawu cech dla obiektu głównego - Dokument FK.
        /// </summary>
        /// <remarks>
        /// <p>Uwaga!: Metoda jest dostępna wyłącznie w przypadku posiadania pełnej licencji na moduł księgowy.</p>
        /// Endpointy:
        /// <ul>
        /// <li><b>{serwer}/api/FKDocuments/DocumentFeatures</b></li>
        /// <li><b>{serwer}/api/FKDocuments/DocumentFeatures/{yearId}</b></li>
        /// </ul>
        /// </remarks>
        [HttpGet]
        [WebApiRoute("DocumentFeatures", false, true)]
        [WebApiRoute("DocumentFeatures", true, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<Feature>))]
        public virtual IHttpActionResult GetDocumentFeatures()
        {
            // This overload takes no year and has no catch block. Only the year-scoped overload
            // below handles YearNotFoundException.
            var features = _documentService.GetDocumentFeatures();

            return Ok(features);
        }

        /// <summary>
        /// Metoda służy do pobierania zestawu cech dla obiektu głównego - Dokument FK.
        /// </summary>
        /// <remarks>
        /// <p>Uwaga!: Metoda jest dostępna wyłącznie w przypadku posiadania pełnej licencji na moduł księgowy.</p>
        /// <p>Uwaga!: Metoda zwraca makietę cecha w kontekście roku [yearId].</p>
        /// Endpointy:
        /// <ul>
        /// <li><b>{serwer}/api/FKDocuments/DocumentFeatures</b></li>
        /// <li><b>{serwer}/api/FKDocuments/DocumentFeatures/{yearId}</b></li>
        /// </ul>
        /// </remarks>
        [HttpGet]
        [WebApiRoute("DocumentFeatures", false, true)]
        [WebApiRoute("DocumentFeatures/{yearId:int}", true, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<Feature>))]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku.")]
        public virtual IHttpActionResult GetDocumentFeatures(int yearId)
        {
            try
            {
                // The year-scoped variant passes yearId through, and an unknown year is turned
                // into NotFound.
                var features = _documentService.GetDocumentFeatures(yearId);
                return Ok(features);
            }
            catch (YearNotFoundException exception)
            {
                // The Information message uses the same URI-and-message format as the other
                // actions.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
        }

        /// <summary>
        /// Metoda służy do pobierania zestawu cech dla obiektu pomocnicznego - Rozliczenie Dokumentu FK.
        /// </summary>
        /// <remarks>
        /// <p>Uwaga!: Metoda jest dostępna wyłącznie w przypadku posiadania pełnej licencji na moduł księgowy.</p>
        /// Endpointy:
        /// <ul>
        /// <li><b>{serwer}/api/FKDocuments/DocumentRecordFeatures</b></li>
        /// <li><b>{serwer}/api/FKDocuments/DocumentRecordFeatures/{yearId}</b></li>
        /// </ul>
        /// </remarks>
        [HttpGet]
        [WebApiRoute("DocumentRecordFeatures", false, true)]
        [WebApiRoute("DocumentRecordFeatures", true, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<Feature>))]
        public virtual IHttpActionResult GetDocumentRecordFeatures()
        {
            // This is the feature set for document records, with no year scope, and it has no
            // error handling of its own.
            var features = _documentService.GetDocumentRecordFeatures();

            return Ok(features);
        }

        /// <summary>
        /// Metoda służy do pobierania zestawu cech dla obiektu pomocnicznego - Rozliczenie Dokumentu FK.
        /// </summary>
        /// <remarks>
        /// <p>Uwaga!: Metoda jest dostępna wyłącznie w przypadku posiadania pełnej licencji na moduł księgowy.</p>
        /// <p>Uwaga!: Metoda zwraca makietę cecha w kontekście roku [yearId].</p>
        /// Endpointy:
        /// <ul>
        /// <li><b>{serwer}/api/FKDocuments/DocumentRecordFeatures</b></li>
        /// <li><b>{serwer}/api/FKDocuments/DocumentRecordFeatures/{yearId}</b></li>
        /// </ul>
        /// </remarks>
        [HttpGet]
        [WebApiRoute("DocumentRecordFeatures", false, true)]
        [WebApiRoute("DocumentRecordFeatures/{yearId:int}", true, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<Feature>))]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku.")]
        public virtual IHttpActionResult GetDocumentRecordFeatures(int yearId)
        {
            try
            {
                // The year-scoped record features behave like GetDocumentFeatures(yearId): the
                // result is returned as it is, and an unknown year gives NotFound.
                var features = _documentService.GetDocumentRecordFeatures(yearId);
                return Ok(features);
            }
            catch (YearNotFoundException exception)
            {
                // NotFound with the service's message when the year does not exist.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
        }

        /// <summary>
        /// Pobiera typy dokumentów.
        /// </summary>
        [HttpGet]
        [WebApiRoute("DocumentTypes", false, true)]
        [WebApiRoute("DocumentTypes", true, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentType>))]
        public virtual IHttpActionResult GetDocumentTypes()
        {
            // The unscoped document types are returned directly, and any exception propagates.
            var types = _documentService.GetDocumentTypes();

            return Ok(types);
        }

        /// <summary>
        /// Pobiera typy dokumentów w kontekście roku [yearId].
        /// </summary>
        [HttpGet]
        [WebApiRoute("DocumentTypes", false, true)]
        [WebApiRoute("DocumentTypes/{yearId:int}", true, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentType>))]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku.")]
        public virtual IHttpActionResult GetDocumentTypes(int yearId)
        {
            try
            {
                // Document types for a single year. Only YearNotFoundException is translated into
                // a response here.
                var types = _documentService.GetDocumentTypes(yearId);
                return Ok(types);
            }
            catch (YearNotFoundException exception)
            {
                // This is reported as Information and answered with NotFound.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
        }

        /// <summary>
        /// Pobiera znaczniki dokumentów.
        /// </summary>
        [HttpGet]
        [WebApiRoute("Markers", false, true)]
        [WebApiRoute("Markers", true, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<Interface.FKF.Common.ViewModels.Marker>))]
        public virtual IHttpActionResult GetMarkers()
        {
            // The markers list takes no parameters and has no catch block.
            var markers = _documentService.GetMarkers();

            return Ok(markers);
        }

        /// <summary>
        /// Pobiera znaczniki transakcji dokumentów.
        /// </summary>
        [HttpGet]
        [WebApiRoute("TransactionMarkers", false, true)]
        [WebApiRoute("TransactionMarkers", true, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<Interface.FKF.Common.ViewModels.Marker>))]
        public virtual IHttpActionResult GetTransactionMarkers()
        {
            // The transaction markers list is served the same way as GetMarkers, from a separate
            // service method.
            var markers = _documentService.GetTransactionMarkers();

            return Ok(markers);
        }

        /// <summary>
        /// Metoda służy do pobierania sstronicowanej listy obiektów głównych - Dokumentów FK.
        /// </summary>
        /// <remarks>
        /// Endpointy:
        /// <ul>
        /// <li><b>{serwer}/api/FKDocuments/Page/{page}/{size}/{orderBy}</b></li>
        /// <li><b>{serwer}/api/FKDocuments/Page</b>?page={x}&size={y}&orderBy={z}</li>
        /// </ul>
        /// </remarks>
        [HttpGet]
        [WebApiRoute("Page", false, true)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(Page<DocumentListElement>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy wartość parametru jest nieprawidłowa.")]
        public virtual IHttpActionResult GetPagedDocument(int page, int size, Interface.Enums.enumOrderByType orderBy)
        {
            // Validation happens in a fixed order: pagination values first, then the orderBy enum,
            // and only then the service call. Each failure is raised as
            // InvalidParameterValueException, which the single catch turns into BadRequest.
            try
            {
                // This runs before the service is queried, so invalid page or size values never
                // reach it.
                ValidatePagination(page, size);

                // An enum parameter can hold a number that has no named member. For example,
                // orderBy bound from the value 99 with no matching member fails IsDefined and is
                // rejected here instead of being passed to the service.
                if (!Enum.IsDefined(typeof(Interface.Enums.enumOrderByType), orderBy))
                {
                    // nameof(orderBy) records which parameter was wrong. The message says the
                    // value is outside the enumOrderByType range.
                    throw new InvalidParameterValueException(nameof(orderBy), "Wartość pola nie znajduje się w zakresie wyliczenia enumOrderByType.");
                }

                // The next and previous links below are built from the returned page's own
                // TotalItems, LimitPerPage, PageNumber and OrderBy, not from the raw request
                // arguments.
                var pagedResult = _documentService.GetPagedDocument(page, size, orderBy);
                // This has to come after the service call, because the next link depends on
                // TotalItems, which only the result knows. OrderBy is cast to int for the link
                // builder.
                pagedResult.NextPage = GenerateNextPageLink(pagedResult.TotalItems, pagedResult.LimitPerPage, pagedResult.PageNumber, (int)pagedResult.OrderBy);
                // The previous link needs no item total, only the page size, page number and
                // ordering taken from the result.
                pagedResult.PreviousPage = GeneratePreviousPageLink(pagedResult.LimitPerPage, pagedResult.PageNumber, (int)pagedResult.OrderBy);

                return Ok(pagedResult);
            }
            catch (InvalidParameterValueException exception)
            {
                // Any of the three validation failures ends here, with an Information message and
                // a BadRequest carrying the exception text.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return BadRequest(exception.Message);
            }
        }

        /// <summary>
        /// Filtruje transakcje dokumentów.
        /// </summary>
        [HttpGet]
        [WebApiRoute("Transactions", false, true)]
        [WebApiRoute("Transactions", true, true)]
        [ValidateModelState]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<Interface.FKF.Documents.ViewModels.Transactions.TransactionDocument>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy wartość parametru [dateFrom] jest większa niż większa niż wartość parametru [dateTo]")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego roku. W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        public virtual IHttpActionResult GetDocumentTransactions([FromBody] Interface.FKF.Documents.ViewModels.Transactions.FilterDocumentTransactions filterDocumentTransactions)
        {
            // The filter arrives in the request body even though this is a GET. The
            // ValidateModelState attribute is applied before this body runs.
            try
            {
                // The whole filter object is passed to the service unchanged. The year, contractor
                // and dates are taken from inside it there.
                var documents = _documentService.GetDocumentTransactions(filterDocumentTransactions);

                return Ok(documents);
            }
            catch (YearNotFoundException exception)
            {
                // An unknown year named in the filter gives NotFound.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
            catch (ContractorNotFoundException exception)
            {
                // An unknown contractor named in the filter also gives NotFound.
                _messageBus.SendMessage(enumMessageType.Information, string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, exception.Message));
                return NotFound(exception.Message);
            }
            catch (ModelStateIsInvalidException exception)
            {
                // If a ModelStateIsInvalidException reaches this action, it is logged as an Error
                // with the flattened model state and answered with BadRequest that includes the
                // model state.
                _logService.Error(string.Format("{0}{1}{2}", Request.RequestUri, Environment.NewLine, ToString(exception.ModelState)));
                return BadRequest(exception.Message, exception.ModelState);
            }
        }
    }
}
