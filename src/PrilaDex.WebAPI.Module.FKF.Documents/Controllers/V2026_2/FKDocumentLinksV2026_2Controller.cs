/*
 * Publishes the 2026.1 document link actions under API version 2026.2 by inheriting them unchanged
 * and keeping the same controller name and attributes.
 */
using Asp.Versioning;
using PrilaDex.WebAPI.Attributes;
using PrilaDex.WebAPI.Base.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_1;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;


namespace PrilaDex.WebAPI.Module.FKF.Documents.Controllers.V2026_2;

/// <summary>
///  kontroler obsługujący powiązania pomiędzy dokumntami.
/// </summary>
[ApiVersion(2026.2)]
[AuthorizeSession]
[ExceptionLogHandling]
[ControllerName("FKDocumentLinks")]

public class FKDocumentLinksV2026_2Controller : FKDocumentLinksV2026_1Controller
{
    /// <summary>
    /// Passes the injected services straight to the base constructor. This class keeps no state of
    /// its own.
    /// </summary>
    public FKDocumentLinksV2026_2Controller(IMessageBus messageBus, ILogService logService, IDocumentRdfService documentRdfService)
        : base(messageBus, logService, documentRdfService)
    {
    }
}
