/*
 * Converts database document-type models into API view models, singly or as a list; the list
 * overload calls the single-model one per element, so both share one field mapping.
 */
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;
using System.Collections.Generic;
using ViewModels = PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services.Mappers
{
    /// <summary>
    /// Mapper DTO dla typu dokumentu
    /// </summary>
    public class DocumentTypeMapper : IDocumentTypeMapper
    {
        #region Metody publiczne

        public ViewModels.DocumentType Map(DocumentTypeModel model)
        {
            if (model == null)
            {
                return null;
            }

            // Oid and YearOid become Id and YearId; the Character cast does not check for a
            // defined enumFKDocumentCharacter member, so an undefined number passes through
            // unchanged.
            return new ViewModels.DocumentType()
            {
                Id = model.Oid,
                YearId = model.YearOid,
                Code = model.Code,
                Name = model.Name,
                Character = (enumFKDocumentCharacter)model.Character
            };
        }

        /// <summary>
        /// Mapuje modele danych zwrocone z bazy danych do listy DTO typu dokumentu
        /// </summary>
        /// <param name="models">Modele typu dokumentow do zmapowania</param>
        /// <returns>Lista DTO typu dokumentu</returns>
        public List<ViewModels.DocumentType> Map(IEnumerable<DocumentTypeModel> models)
        {
            if (models == null)
            {
                return null;
            }

            // An empty sequence yields an empty list, not null.
            var documentTypes = new List<ViewModels.DocumentType>();

            foreach (var model in models)
            {
                // A null element maps to null and is still added, so the list keeps the input's
                // count and order.
                documentTypes.Add(Map(model));
            }

            return documentTypes;
        }

        #endregion
    }
}
