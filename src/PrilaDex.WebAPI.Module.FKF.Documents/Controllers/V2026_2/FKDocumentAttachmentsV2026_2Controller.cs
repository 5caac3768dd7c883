/*
 * Publishes the 2026.1 attachment actions under API version 2026.2. The class inherits them all,
 * adds none, and keeps the same controller name and attribute set.
 */
using Asp.Versioning;
using PrilaDex.WebAPI.Attributes;
using PrilaDex.WebAPI.Base.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_1;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_2;

/// <summary>
///  Kontroler obsługuje załączniki dokumentów
/// </summary>
[ApiVersion(2026.2)]
[AuthorizeSession]
[ExceptionLogHandling]
[ControllerName("FKDocumentAttachments")]

public class FKDocumentAttachmentsV2026_2Controller : FKDocumentAttachmentsV2026_1Controller
{
    /// <summary>
    /// Forwards the three injected services unchanged to the base constructor. This class stores
    /// nothing itself.
    /// </summary>
    public FKDocumentAttachmentsV2026_2Controller(IMessageBus messageBus, ILogService logService, IDocumentRdfService documentRdfService)
        : base(messageBus, logService, documentRdfService)
    {}
}
