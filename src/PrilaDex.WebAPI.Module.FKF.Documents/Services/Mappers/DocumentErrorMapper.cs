/*
 * Turns an error collection into document messages, pairing each entry's text with its type by
 * index.
 */
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;
using System.Collections.Generic;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services.Mappers
{
    public class DocumentErrorMapper : IDocumentErrorMapper
    {
        public List<DocumentMessage> Map(CDocErrors model)
        {
            // Null input gives null, not an empty list; an empty collection gives an empty list.
            if (model == null)
            { return null; }
            var response = new List<DocumentMessage>();
            int count = model.Count();
            for (int i = 0; i < count; i++)
            {
                DocumentMessage item = new DocumentMessage();
                item.Message = model[i];
                // Numeric cast: codes must match the enum's values, and unmatched codes pass
                // through unchanged.
                item.Type = (Interface.Enums.enumFKDocumentMessageType)model.Type(i);
                response.Add(item);
            }
            return response;
        }
    }
}
