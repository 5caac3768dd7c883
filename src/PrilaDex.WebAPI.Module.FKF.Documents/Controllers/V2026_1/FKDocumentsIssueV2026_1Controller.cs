using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Asp.Versioning;
using Microsoft.Extensions.Logging;
using PrilaDex.WebAPI.Attributes;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1;
using Swashbuckle.Swagger.Annotations;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_1
{
    /// <summary>
    /// Operacje na dokumentach.
    /// </summary>
    [ApiVersion("2026.1")]
    [AuthorizeSession]
    [ExceptionLogHandling]
    [ControllerName("FKDocumentsIssue")]
    [FkfCommonExceptionFilter]
    public class FKDocumentsIssueV2026_1Controller : AdvancedApiController
    {
        /// <summary>
        /// Each request type has its own issue service field. The generic argument decides which
        /// registered implementation the container supplies to each parameter.
        /// </summary>
        private readonly ILogger _logger;
        private readonly IDocumentIssueService<CustomDocumentIssueV2026_1Request> _customIssueDocumentService;
        private readonly IDocumentIssueService<SaleDocumentIssueV2026_1Request> _saleDocumentIssueService;
        private readonly IDocumentIssueService<PurchaseDocumentIssueV2026_1Request> _purchaseDocumentIssueService;
        /// <summary>
        /// Shared by the three save actions to read the stored document back after saving. The
        /// validation actions do not use it.
        /// </summary>
        private readonly IDocumentService _documentService;

        /// <inheritdoc/>
        public FKDocumentsIssueV2026_1Controller(ILogger logger,
            IDocumentIssueService<CustomDocumentIssueV2026_1Request> customIssueDocumentService,
            IDocumentIssueService<SaleDocumentIssueV2026_1Request> saleDocumentIssueService,
            IDocumentIssueService<PurchaseDocumentIssueV2026_1Request> purchaseDocumentIssueService,
            IDocumentService documentService)
        {
            // Arguments are stored without null checks. A null dependency is accepted here and
            // fails only when an action first uses that field.
            _logger = logger;
            _customIssueDocumentService = customIssueDocumentService;
            _saleDocumentIssueService = saleDocumentIssueService;
            _purchaseDocumentIssueService = purchaseDocumentIssueService;
            _documentService = documentService;
        }

        /// <summary>
        /// Dodawanie nowego dokumentu KP/KW/WB.
        /// </summary>
        /// <remarks>
        /// - <b>contractorKind: Kind.Payer</b> - dla KP <br></br>
	    /// - <b>contractorKind: Kind.Recipient</b> - dla KW <br></br>
	    /// - <b>fundsKind: FundsKind.Cash</b> - dla dokumentu kasowego <br></br>
	    /// - <b>fundsKind: FundsKind.Bank</b> - dla dokumentu bankowego <br></br>
	    /// 
        /// Przykład dokumentu KP:<br></br>
        /// <b>
        /// {<br></br>
        /// "yearId": 15,<br></br>
        /// "warehouseCode": "Magazyn",<br></br>
        /// "deviceCode": "Urz.Rej.",<br></br>
        /// "contractorKind": 8,<br></br>
        /// "fundsKind": 1,<br></br>
        /// "paymentMethodKind": 12,<br></br>
        /// "bankAccountNumber": "26161050631612233833000001",<br></br>
        /// "documentDate": "2026-03-13T00:00:00.000Z",<br></br>
        /// "paymentDate": "2026-03-13T00:00:00.000Z",<br></br>
        /// "numberingTemplateCode": "NMBR/KP/1",<br></br>
        /// "baseNumberingTemplateCode": null,<br></br>
        /// "contractorCode": "TEST</b>                   ",<br></br>
        /// "description": null,<br></br>
        /// "positions": [<br></br>
        /// {<br></br>
        /// "description": null,<br></br>
        /// "paymentType": 2,<br></br>
        /// "paymentBaseValue": null,<br></br>
        /// "currencyCode": null,<br></br>
        /// "currencyDate": null,<br></br>
        /// "currencyRatio": 1,<br></br>
        /// "currencyTableCode": null,<br></br>
        /// "currencyValue": 100,<br></br>
        /// "nominalValue": 1.23,<br></br>
        /// "nominalPaymentValue": null,<br></br>
        /// "dotPayPaymentReference": null}]<br></br>
        /// }
        /// </b>
        /// <br></br>
        /// <br></br>
        /// Przykład dokumentu KW:<br></br>
        /// <b>
        /// {<br></br>
        /// "yearId": 15,<br></br>
        /// "warehouseCode": "Magazyn",<br></br>
        /// "deviceCode": "Urz.Rej.",<br></br>
        /// "contractorKind": 7,<br></br>
        /// "fundsKind": 1,<br></br>
        /// "paymentMethodKind": 12,<br></br>
        /// "bankAccountNumber": "26161050631612233833000001",<br></br>
        /// "documentDate": "2026-03-13T00:00:00.000Z",<br></br>
        /// "paymentDate": "2026-03-13T00:00:00.000Z",<br></br>
        /// "numberingTemplateCode": "NMBR/KW/1",<br></br>
        /// "baseNumberingTemplateCode": null,<br></br>
        /// "contractorCode": "TEST</b>                   ",<br></br>
        /// "description": null,<br></br>
        /// "positions": [<br></br>
        /// {<br></br>
        /// "description": null,<br></br>
        /// "paymentType": 2,<br></br>
        /// "paymentBaseValue": null,<br></br>
        /// "currencyCode": null,<br></br>
        /// "currencyDate": null,<br></br>
        /// "currencyRatio": 1,<br></br>
        /// "currencyTableCode": null,<br></br>
        /// "currencyValue": 100,<br></br>
        /// "nominalValue": -1.23,<br></br>
        /// "nominalPaymentValue": -1.23,<br></br>
        /// "dotPayPaymentReference": null
        /// }
        /// ]<br></br>
        /// }
        /// </b>
        /// </remarks>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.Created, Type = typeof(DocumentV2026_1Response))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. " +
            "W przypadku gdy nie odnaleziono żądanego roku. " +
            "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        [WebApiRoute("NewCustom")]
        [ValidateModelState]
        public virtual async Task<IHttpActionResult> AddNewCustomAsync([FromBody] CustomDocumentIssueV2026_1Request documentIssue, CancellationToken cancellationToken = default(CancellationToken))
        {
            // There is no await in this method, so Save and GetDocument run synchronously on the
            // request thread. The returned task is already complete when the method exits.
            try
            {
                // Save must run before GetDocument because the identifier it returns is the only
                // key used for the read-back. The response body is therefore built from the stored
                // document, not from the request body.
                var identifier = _customIssueDocumentService.Save(documentIssue);
                // If this read throws DocumentNotFoundException, Save has already stored the
                // document, yet the client still receives 404 for it.
                var document = _documentService.GetDocument(identifier);
                // Created carries the read-back document as its body.
                return Created(document);
            }
            catch (Exception e) when (
                e is BankAccountForPositionNotFoundException
                || e is DocumentNotFoundException
                || e is YearNotFoundException
                || e is ContractorNotFoundException)
            {
                // Only the four exception types named in the when filter reach this block. Any
                // other exception is not caught by this method and propagates out of the action.
                // The log entry puts the request URI on the first line and the exception message
                // on the second.
                _logger.LogWarning($"{Request.RequestUri}{Environment.NewLine}{e.Message}");
                // All four lookup failures map to the same 404 with the exception message as body.
                // The client can tell them apart only by that text.
                return NotFound(e.Message);
            }
            catch (ModelStateIsInvalidException e)
            {
                // Model state failures are logged as errors, not warnings. The full model state is
                // rendered through ToString(e.ModelState) so the log shows every failing field.
                _logger.LogError($"{Request.RequestUri}{Environment.NewLine}{ToString(e.ModelState)}");
                // The 400 response carries both the exception message and the model state, so the
                // caller gets per-field errors.
                return BadRequest(e.Message, e.ModelState);
            }
        }

        /// <summary>
        /// Dodawanie nowego dokumentu WB (sprzedaż).
        /// </summary>
        /// <remarks>
        /// • <b>contractorKind: Kind.Recipient</b> - dla WB sprzedaży<br></br>
        /// • <b>saleKind: SaleKind.Sale</b> - dla dokumentu ze sprzedaży<br></br>
        /// • <b>saleType: SaleType.VAT</b> - dla typu dokumentu VAT<br></br>
        /// 
        /// Przykład dokumentu WB (sprzedaż):<br></br>
        /// <b>
        /// {<br></br>
        /// "yearId": 15,<br></br>
        /// "warehouseCode": "Magazyn",<br></br>
        /// "deviceCode": "Urz.Rej.",<br></br>
        /// "contractorKind": 7,<br></br>
        /// "saleKind": 1,<br></br>
        /// "saleType": 1,<br></br>
        /// "fundsKind": 2,<br></br>
        /// "paymentMethodKind": 12,<br></br>
        /// "bankAccountNumber": "26161050631612233833000001",<br></br>
        /// "contractorStatus": 0,<br></br>
        /// "description": null,<br></br>
        /// "positions": [<br></br>
        /// {<br></br>
        /// "itemCode": "TEST1                    ",<br></br>
        /// "description": null,<br></br>
        /// "quantity": 2,<br></br>
        /// "discountPercent": null,<br></br>
        /// "priceType": 0,<br></br>
        /// "paymentType": 2,<br></br>
        /// "paymentBaseValue": 2,<br></br>
        /// "currencyCode": null,<br></br>
        /// "currencyDate": null,<br></br>
        /// "currencyRatio": 1,<br></br>
        /// "currencyTableCode": null,<br></br>
        /// "currencyValue": 100,<br></br>
        /// "nominalValue": 2.46,<br></br>
        /// "nominalPaymentValue": 2.46,<br></br>
        /// "vats": [<br></br>
        /// "className": "Vat0",<br></br>
        /// "calculationBasis": 2.46,<br></br>
        /// "calculationBasisPayment": 2.46,<br></br>
        /// "calculatedVat": 0,<br></br>
        /// "calculatedVatPayment": 0<br></br>
        /// ]<br></br>
        /// }
        /// ]<br></br>
        /// }
        /// </b>
        /// </remarks>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.Created, Type = typeof(DocumentV2026_1Response))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. " +
            "W przypadku gdy nie odnaleziono żądanego roku. " +
            "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        [WebApiRoute("NewSaleInvoice")]
        [ValidateModelState]
        public virtual async Task<IHttpActionResult> AddNewSaleInvoice(SaleDocumentIssueV2026_1Request documentIssue)
        {
            // No FromBody attribute is given here. The request is still read from the body,
            // because Web API binds complex parameter types from the body by default.
            try
            {
                // Uses the sale issue service, but the identifier goes to the same shared document
                // service as the custom and purchase actions.
                var identifier = _saleDocumentIssueService.Save(documentIssue);
                var document = _documentService.GetDocument(identifier);
                // The response type declared for this action is the same as for the custom and
                // purchase saves.
                return Created(document);
            }
            catch (Exception e) when (
                e is BankAccountForPositionNotFoundException
                || e is DocumentNotFoundException
                || e is YearNotFoundException
                || e is ContractorNotFoundException)
            {
                _logger.LogWarning($"{Request.RequestUri}{Environment.NewLine}{e.Message}");
                // Mapping is identical in all six actions of this controller. Changing the
                // exception list or the status code in one place leaves the others answering
                // differently for the same failure.
                return NotFound(e.Message);
            }
            catch (ModelStateIsInvalidException e)
            {
                // Logged at error level with the whole model state, as in the custom save action.
                _logger.LogError($"{Request.RequestUri}{Environment.NewLine}{ToString(e.ModelState)}");
                return BadRequest(e.Message, e.ModelState);
            }
        }

        /// <summary>
        /// Dodawanie nowego dokumentu WB (zakup).
        /// </summary>
        /// <remarks>
        /// • <b>contractorKind: Kind.Recipient</b> - dla WB zakupu<br></br>
        /// • <b>saleKind: SaleKind.Purchase</b> - dla dokumentu z zakupu<br></br>
        /// • <b>saleType: SaleType.VAT</b> - dla typu dokumentu VAT<br></br>
        /// 
        /// <b>Przykład dokumentu WB (zakup):</b>
        /// </remarks>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.Created, Type = typeof(DocumentV2026_1Response))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego dokumentu w danym roku. " +
            "W przypadku gdy nie odnaleziono żądanego roku. " +
            "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        [WebApiRoute("NewPurchaseInvoice")]
        [ValidateModelState]
        public virtual async Task<IHttpActionResult> AddNewPurchaseInvoice(PurchaseDocumentIssueV2026_1Request documentIssue)
        {
            // Follows the same save-then-read order as the sale action, with the purchase issue
            // service and the purchase request type.
            try
            {
                // The identifier returned here is the only link to the stored purchase document.
                var identifier = _purchaseDocumentIssueService.Save(documentIssue);
                var document = _documentService.GetDocument(identifier);
                return Created(document);
            }
            catch (Exception e) when (
                e is BankAccountForPositionNotFoundException
                || e is DocumentNotFoundException
                || e is YearNotFoundException
                || e is ContractorNotFoundException)
            {
                _logger.LogWarning($"{Request.RequestUri}{Environment.NewLine}{e.Message}");
                return NotFound(e.Message);
            }
            catch (ModelStateIsInvalidException e)
            {
                _logger.LogError($"{Request.RequestUri}{Environment.NewLine}{ToString(e.ModelState)}");
                return BadRequest(e.Message, e.ModelState);
            }
        }

        /// <summary>
        /// Walidacja dokumentu KP/KW/WB.
        /// </summary>
        /// <remarks>
        /// • <b>contractorKind: Kind.Payer</b> - dla KP <br></br>
        /// • <b>contractorKind: Kind.Recipient</b> - dla KW oraz dla WB<br></br>
        /// • <b>fundsKind: FundsKind.Cash</b> - dla dokumentu kasowego <br></br>
        /// • <b>fundsKind: FundsKind.Bank</b> - dla dokumentu bankowego <br></br>
        /// 
        /// Przykład dokumentu KP:<br></br>
        /// <b>
        /// {<br></br>
        /// "yearId": 15,<br></br>
        /// "warehouseCode": "Magazyn",<br></br>
        /// "deviceCode": "Urz.Rej.",<br></br>
        /// "contractorKind": 8,<br></br>
        /// "fundsKind": 1,<br></br>
        /// "paymentMethodKind": 12,<br></br>
        /// "bankAccountNumber": "26161050631612233833000001",<br></br>
        /// "documentDate": "2026-03-13T00:00:00.000Z",<br></br>
        /// "paymentDate": "2026-03-13T00:00:00.000Z",<br></br>
        /// "numberingTemplateCode": "NMBR/KP/1",<br></br>
        /// "baseNumberingTemplateCode": null,<br></br>
        /// "contractorCode": "TEST</b>                   ",<br></br>
        /// "description": null,<br></br>
        /// "positions": [<br></br>
        /// {<br></br>
        /// "description": null,<br></br>
        /// "paymentType": 2,<br></br>
        /// "paymentBaseValue": null,<br></br>
        /// "currencyCode": null,<br></br>
        /// "currencyDate": null,<br></br>
        /// "currencyRatio": 1,<br></br>
        /// "currencyTableCode": null,<br></br>
        /// "currencyValue": 100,<br></br>
        /// "nominalValue": 1.23,<br></br>
        /// "nominalPaymentValue": null,<br></br>
        /// "dotPayPaymentReference": null<br></br>
        /// }
        /// ]<br></br>
        /// }
        /// </b>
        /// </remarks>
        [HttpPatch]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego rachunku bankowego. " +
            "W przypadku gdy nie odnaleziono żądanego roku. " +
            "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        [WebApiRoute("NewCustom")]
        [ValidateModelState]
        public virtual async Task<IHttpActionResult> ValidateCustomAsync(CustomDocumentIssueV2026_1Request documentIssue)
        {
            // This PATCH shares the NewCustom route with the POST save action, and only the HTTP
            // verb separates validation from saving. Renaming one route without the other breaks
            // the pairing.
            try
            {
                // This action makes no Save call and no read-back. Any exception caught below
                // comes from Validate alone.
                var messages = _customIssueDocumentService.Validate(documentIssue);
                // The messages are returned with 200 even when they report problems with the
                // document. Only thrown exceptions produce 404 or 400.
                return Ok(messages);
            }
            catch (Exception e) when (
                e is BankAccountForPositionNotFoundException
                || e is DocumentNotFoundException
                || e is YearNotFoundException
                || e is ContractorNotFoundException)
            {
                _logger.LogWarning($"{Request.RequestUri}{Environment.NewLine}{e.Message}");
                // Here a 404 means a referenced bank account, year, contractor or document was not
                // found during validation, not that a saved document is missing.
                return NotFound(e.Message);
            }
            catch (ModelStateIsInvalidException e)
            {
                _logger.LogError($"{Request.RequestUri}{Environment.NewLine}{ToString(e.ModelState)}");
                return BadRequest(e.Message, e.ModelState);
            }
        }

        /// <summary>
        /// Walidacja dokumentu WB (sprzedaż).
        /// </summary>
        /// <remarks>
        /// • <b>contractorKind: Kind.Recipient</b> - dla WB sprzedaży<br></br>
        /// • <b>saleKind: SaleKind.Sale</b> - dla dokumentu ze sprzedaży<br></br>
        /// • <b>saleType: SaleType.VAT</b> - dla typu dokumentu VAT<br></br>
        /// 
        /// Przykład dokumentu WB (sprzedaż):<br></br>
        /// <b>
        /// {<br></br>
        /// "yearId": 15,<br></br>
        /// "warehouseCode": "Magazyn",<br></br>
        /// "deviceCode": "Urz.Rej.",<br></br>
        /// "contractorKind": 7,<br></br>
        /// "saleKind": 1,<br></br>
        /// "saleType": 1,<br></br>
        /// "fundsKind": 2,<br></br>
        /// "paymentMethodKind": 12,<br></br>
        /// "bankAccountNumber": "26161050631612233833000001",<br></br>
        /// "contractorStatus": 0,<br></br>
        /// "description": null,<br></br>
        /// "positions": [<br></br>
        /// {<br></br>
        /// "itemCode": "TEST1                    ",<br></br>
        /// "description": null,<br></br>
        /// "quantity": 2,<br></br>
        /// "discountPercent": null,<br></br>
        /// "priceType": 0,<br></br>
        /// "paymentType": 2,<br></br>
        /// "paymentBaseValue": 2,<br></br>
        /// "currencyCode": null,<br></br>
        /// "currencyDate": null,<br></br>
        /// "currencyRatio": 1,<br></br>
        /// "currencyTableCode": null,<br></br>
        /// "currencyValue": 100,<br></br>
        /// "nominalValue": 2.46,<br></br>
        /// "nominalPaymentValue": 2.46,<br></br>
        /// "vats": [<br></br>
        /// "className": "Vat0",<br></br>
        /// "calculationBasis": 2.46,<br></br>
        /// "calculationBasisPayment": 2.46,<br></br>
        /// "calculatedVat": 0,<br></br>
        /// "calculatedVatPayment": 0<br></br>
        /// ]<br></br>
        /// }
        /// ]<br></br>
        /// }
        /// </b>
        /// </remarks>
        [HttpPatch]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego rachunku bankowego. " +
            "W przypadku gdy nie odnaleziono żądanego roku. " +
            "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        [WebApiRoute("NewSaleInvoice")]
        [ValidateModelState]
        public virtual async Task<IHttpActionResult> ValidateSaleAsync(SaleDocumentIssueV2026_1Request documentIssue)
        {
            // PATCH on the NewSaleInvoice route, which is paired with the POST save action by verb
            // in the same way as the custom document.
            try
            {
                // The messages are not checked here. A non-empty list still yields 200.
                var messages = _saleDocumentIssueService.Validate(documentIssue);
                return Ok(messages);
            }
            catch (Exception e) when (
                e is BankAccountForPositionNotFoundException
                || e is DocumentNotFoundException
                || e is YearNotFoundException
                || e is ContractorNotFoundException)
            {
                _logger.LogWarning($"{Request.RequestUri}{Environment.NewLine}{e.Message}");
                return NotFound(e.Message);
            }
            catch (ModelStateIsInvalidException e)
            {
                _logger.LogError($"{Request.RequestUri}{Environment.NewLine}{ToString(e.ModelState)}");
                return BadRequest(e.Message, e.ModelState);
            }
        }

        /// <summary>
        /// Walidacja dokumentu WB (zakup).
        /// </summary>
        /// <remarks>
        /// • <b>contractorKind: Kind.Recipient</b> - dla WB zakupu<br></br>
        /// • <b>saleKind: SaleKind.Purchase</b> - dla dokumentu z zakupu<br></br>
        /// • <b>saleType: SaleType.VAT</b> - dla typu dokumentu VAT<br></br>
        /// 
        /// <b>Przykład dokumentu WB (zakup):</b>
        /// </remarks>
        [HttpPatch]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(List<DocumentMessage>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "W przypadku gdy model jest niepoprawny.")]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "W przypadku gdy nie odnaleziono żądanego rachunku bankowego. " +
            "W przypadku gdy nie odnaleziono żądanego roku. " +
            "W przypadku gdy nie odnaleziono żądanego kontrahenta.")]
        [WebApiRoute("NewPurchaseInvoice")]
        [ValidateModelState]
        public virtual async Task<IHttpActionResult> ValidatePurchaseAsync(PurchaseDocumentIssueV2026_1Request documentIssue)
        {
            // PATCH on the NewPurchaseInvoice route, which is paired with the POST purchase save
            // by verb.
            try
            {
                // Validate uses the same purchase service instance as the save action, so both see
                // the same implementation of the rules.
                var messages = _purchaseDocumentIssueService.Validate(documentIssue);
                return Ok(messages);
            }
            catch (Exception e) when (
                e is BankAccountForPositionNotFoundException
                || e is DocumentNotFoundException
                || e is YearNotFoundException
                || e is ContractorNotFoundException)
            {
                _logger.LogWarning($"{Request.RequestUri}{Environment.NewLine}{e.Message}");
                return NotFound(e.Message);
            }
            catch (ModelStateIsInvalidException e)
            {
                _logger.LogError($"{Request.RequestUri}{Environment.NewLine}{ToString(e.ModelState)}");
                return BadRequest(e.Message, e.ModelState);
            }
        }
    }
}
