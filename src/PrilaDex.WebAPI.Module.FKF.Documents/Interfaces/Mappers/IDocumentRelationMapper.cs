/*
 * Declares mapping of document relation models to view models, either one at a time or a whole
 * list.
 */
using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers
{
    public interface IDocumentRelationMapper
    {
        DocumentRelation Map(DocumentRelationModel model);

        List<DocumentRelation> Map(List<DocumentRelationModel> relationModels);
    }
}
