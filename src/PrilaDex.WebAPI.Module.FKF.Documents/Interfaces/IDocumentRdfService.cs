/*
 * Declares adding and updating links and attachments of an existing document, each addressed by
 * the document id together with its year id.
 */
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Rdf;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces
{
    public interface IDocumentRdfService
    {
        void AddNewLink(int documentId, int yearId, RdfDocumentLink newDocumentLink);
        void AddNewAttachment(int documentId, int yearId, RdfDocumentAttachment newDocumentAttachment);
        void UpdateLink(int documentId, int yearId, RdfDocumentLink newDocumentLink);
        void UpdateAttachment(int documentId, int yearId, RdfDocumentAttachment newDocumentAttachment);
    }
}
