/*
 * Adapts the sale-document request to the shared document-issue flow: each call maps the request
 * with AutoMapper to a DocumentIssueBusinessModel and delegates to the injected business-model
 * service, which owns saving and validation.
 */
using AutoMapper;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1;
using PrilaDex.WebAPI.Module.FKF.Common.Helpers;
using PrilaDex.WebAPI.Module.FKF.Documents.BusinessModels;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1;
using System.Collections.Generic;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services.V2026_1;

public class SaleDocumentIssueService : IDocumentIssueService<SaleDocumentIssueV2026_1Request>
{
    private readonly IMapper _mapper;
    private readonly IDocumentIssueService<DocumentIssueBusinessModel> _issueService;

    public SaleDocumentIssueService(IMapper mapper, 
        IDocumentIssueService<DocumentIssueBusinessModel> issueService)
    {
        _mapper = mapper;
        _issueService = issueService;
    }

    public DocumentIdentifier Save(SaleDocumentIssueV2026_1Request documentIssue)
    {
        // Save and Validate each map the request on their own, so a validate-then-save sequence
        // maps it twice. The identifier is passed through unchanged.
        var businessModel = _mapper.Map<DocumentIssueBusinessModel>(documentIssue);

        return _issueService.Save(businessModel);
    }

    public IEnumerable<DocumentMessage> Validate(SaleDocumentIssueV2026_1Request documentIssue)
    {
        var businessModel = _mapper.Map<DocumentIssueBusinessModel>(documentIssue);

        // The messages are returned exactly as the inner service produced them.
        return _issueService.Validate(businessModel);
    }
}
