/*
 * Converts document relation models into DocumentRelation view models, either one at a time or as
 * a list, with the list overload delegating each item to the single-item overload.
 */
namespace PrilaDex.WebAPI.Module.FKF.Documents.Services.Mappers
{
    using System.Collections.Generic;

    using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
    using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;
    using PrilaDex.WebAPI.Module.FKF.Documents.Models;


    public class DocumentRelationMapper : IDocumentRelationMapper
    {
        public DocumentRelation Map(DocumentRelationModel model)
        {
            if (model == null)
            {
                return null;
            }
            // YearOid is copied to YearId and Oid to DocumentId.
            return new()
            {
                DocumentNumber = model.DocumentNumber,
                DocumentDate = model.DocumentDate,
                YearId = model.YearOid,
                DocumentId = model.Oid,
            };
        }

        public List<DocumentRelation> Map(List<DocumentRelationModel> relationModels)
        {
            // A null list yields null, while an empty list yields a new empty list.
            if (relationModels == null)
            {
                return null;
            }

            List<DocumentRelation> result = new();

            foreach (DocumentRelationModel documentRelationModel in relationModels)
            {
                // A null element becomes a null entry rather than being skipped, so the result
                // keeps the input's count and order.
                result.Add(Map(documentRelationModel));
            }

            return result;
        }
    }
}
