/*
 * Registers an AutoMapper map from Document to DocumentV2, matching members by AutoMapper's
 * default naming conventions.
 */
using AutoMapper;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Profiles.V2026_1
{
    public class DocumentV2Profile : Profile
    {
        public DocumentV2Profile()
        {
            CreateMap<Document, DocumentV2>();
        }
    }
}
