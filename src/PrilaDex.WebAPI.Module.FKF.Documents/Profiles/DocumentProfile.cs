/*
 * Defines an AutoMapper map from the versioned DocumentV2026_1Response to Document, copying
 * same-named members by convention.
 */
using AutoMapper;

using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Profiles;

public class DocumentProfile : Profile
{
    public DocumentProfile()
    {
        CreateMap<DocumentV2026_1Response, Document>();
    }
}
