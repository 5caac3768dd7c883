/*
 * Declares mapping of document type models to view models, either singly or from any enumerable of
 * models.
 */
using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers
{
    public interface IDocumentTypeMapper
    {
        DocumentType Map(DocumentTypeModel model);
        List<DocumentType> Map(IEnumerable<DocumentTypeModel> models);
    }
}
