/*
 * Handles the MediatR request that adds a new business document, and always turns the outcome into
 * a FluentResults Result instead of letting exceptions escape. It builds a mapping context from
 * the request's document and character and maps the document to a business model. It then calls
 * SanitizeDateFields, saves the model through the issue service, and reads the stored document
 * back by the identifier that comes back. Each group of caught exceptions is logged with the
 * request URI and becomes a failed result. An "HttpHint" metadata value on that result tells the
 * caller which HTTP outcome to produce.
 */
namespace PrilaDex.WebAPI.Module.FKF.Documents.CQRS.Commands.AddNew.BusinessDocument
{
	using System;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Web.Http.ModelBinding;

	using FluentResults;

	using MediatR;

	using Microsoft.Extensions.Logging;

	using PrilaDex.WebAPI.Base.Objects;
	using PrilaDex.WebAPI.Core.Exceptions;
	using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1;
	using PrilaDex.WebAPI.Module.FKF.Documents.Exceptions;
	using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
	using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1;
	using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_2;
	using PrilaDex.WebAPI.Module.FKF.Documents.Models;
	using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;

	using ILogger = Microsoft.Extensions.Logging.ILogger;
	using IDocumentService = PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1.IDocumentService;

	public class AddNewBusinessDocumentCommandHandler : IRequestHandler<AddNewBusinessDocumentCommandRequest, Result<DocumentV2026_1Response>>
	{
		private readonly ILogger _logger;
		private readonly IBusinessDocumentMapper _mapper;
		private readonly IDocumentIssueService<BusinessModels.DocumentIssueBusinessModel> _issueService;
		private readonly IDocumentBusinessMappingContextProvider _contextProvider;
		private readonly IDocumentService _documentService;

		public AddNewBusinessDocumentCommandHandler(
			ILogger logger,
			IBusinessDocumentMapper mapper,
			IDocumentIssueService<BusinessModels.DocumentIssueBusinessModel> issueService,
			IDocumentBusinessMappingContextProvider contextProvider,
			IDocumentService documentService)
		{
			_logger = logger;
			_mapper = mapper;
			_issueService = issueService;
			_contextProvider = contextProvider;
			_documentService = documentService;
		}

		/// <summary>
		/// The work is synchronous and the result is wrapped with Task.FromResult; the cancellation
		/// token is not consulted at any step.
		/// </summary>
		public Task<Result<DocumentV2026_1Response>> Handle(AddNewBusinessDocumentCommandRequest request, CancellationToken cancellationToken)
		{
			try
			{
				// The context must be built before mapping because the mapper takes it as its
				// second argument.
				var context = _contextProvider.BuildContext(request.Document, request.Character);
				var businessModel = _mapper.Map(request.Document, context);
				businessModel.SanitizeDateFields();
				var documentIdentifier = _issueService.Save(businessModel);

				// The response is read back from the document service by the saved identifier, not
				// built from the business model. It is tagged Created through an empty-message
				// Success. If this read throws, the document is already saved but the caller still
				// gets a failed result.
				return Task.FromResult(Result.Ok(_documentService.GetDocument(documentIdentifier))
					.WithSuccess(new Success(string.Empty).WithMetadata("HttpHint", HttpHint.Created)));
			}
			catch (ModelStateIsInvalidException ex)
			{
				// Model-state failures are logged as errors together with every validation
				// message, and are reported as DataValidation.
				_logger.LogError($"{request.RequestUri}{Environment.NewLine}{ToString(ex.ModelState)}");

				return Task.FromResult(Result.Fail<DocumentV2026_1Response>(new Error(ex.Message).CausedBy(ex)
					.WithMetadata("HttpHint", HttpHint.DataValidation)));
			}
			catch (Exception ex) when (ex is RecordAnalyticsExceededException || ex is FkSettingNotUniqueException)
			{
				// An exceeded record-analytics limit or a non-unique FK setting is logged only as
				// a warning and reported as DataValidationFkSetting.
				_logger.LogWarning($"{request.RequestUri}{Environment.NewLine}{ex.Message}");

				return Task.FromResult(Result.Fail<DocumentV2026_1Response>(new Error(ex.Message).CausedBy(ex)
					.WithMetadata("HttpHint", HttpHint.DataValidationFkSetting)));
			}
			catch (Exception ex) when (ex is ProductTypePositionNotFoundException
									   || ex is ProductPositionNotFoundException
									   || ex is DepartmentNotFoundException
									   || ex is ContractorTypePositionNotFoundException
									   || ex is CostTypePositionNotFoundException
									   || ex is ContractorPositionNotFoundException
									   || ex is DocumentNotFoundException
									   || ex is YearNotFoundException
									   || ex is ContractorNotFoundException
				|| ex is System.ComponentModel.WarningException)
			{
				// Missing lookups (positions, department, document, year, contractor) and
				// WarningException are logged as warnings and reported as Conflict.
				_logger.LogWarning($"{request.RequestUri}{Environment.NewLine}{ex.Message}");

				return Task.FromResult(Result.Fail<DocumentV2026_1Response>(new Error(ex.Message).CausedBy(ex)
					.WithMetadata("HttpHint", HttpHint.Conflict)));
			}
			catch (Exception ex)
			{
				// Any exception not matched by the filters above is logged as an error and
				// reported as ServerError, with its message kept as the error text.
				_logger.LogError($"{request.RequestUri}{Environment.NewLine}{ex.Message}");

				return Task.FromResult(Result.Fail<DocumentV2026_1Response>(new Error(ex.Message).CausedBy(ex)
					.WithMetadata("HttpHint", HttpHint.ServerError)));
			}
		}

		/// <summary>
		/// Joins the errors of every model-state entry with "; ", and a null dictionary gives an
		/// empty string. For example, entries holding errors "A" and then "B" give "A; B".
		/// </summary>
		private static string ToString(ModelStateDictionary modelState) => modelState is null
			? string.Empty
			: string.Join("; ", modelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage));
	}
}
