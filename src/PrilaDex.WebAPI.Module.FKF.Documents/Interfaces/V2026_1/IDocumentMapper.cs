/*
 * Declares the conversion of a CPDokument model into a DocumentV2026_1Response view model.
 */
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1
{
    public interface IDocumentMapper
    {
        DocumentV2026_1Response Map(CPDokument model);
    }
}
