/*
 * Defines an AutoMapper map from DocumentTypeModel to DocumentType; members other than Character
 * map by matching names.
 */
using AutoMapper;

using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Profiles;

public class DocumentTypeProfile : Profile
{
    public DocumentTypeProfile()
    {
        CreateMap<DocumentTypeModel, DocumentType>()
            .ForMember(dest => dest.Character, opt => opt
            .MapFrom(src => (enumFKDocumentCharacter) src.Character));
    }
}
