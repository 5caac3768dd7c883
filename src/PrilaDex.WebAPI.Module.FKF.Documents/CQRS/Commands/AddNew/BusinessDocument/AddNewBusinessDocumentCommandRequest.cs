using FluentResults;
using MediatR;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_2;

namespace PrilaDex.WebAPI.Module.FKF.Documents.CQRS.Commands.AddNew.BusinessDocument;

/// <summary>
/// Polecenie dodania dokumentu WF - w formacie 2026.2
/// </summary>
public class AddNewBusinessDocumentCommandRequest : IRequest<Result<DocumentV2026_1Response>>
{ 
    /// <summary>
    /// Wystawiany dokument
    /// </summary>
    public BusinessDocumentIssueV2026_2Request Document { get; set; }

    /// <summary>
    /// Znak dokumentu do dodania
    /// </summary>
    public enumFKDocumentCharacter Character { get; set; }


    /// <summary>
    /// Adres na potrzeby obsługi błędu
    /// </summary>
    public string RequestUri { get; set; }
}
