/*
 * Adds and updates links and attachments on a document through a repository, after confirming the
 * document exists for the given year and comes from the buffer. Each public method follows the
 * same two steps. GetInfo first loads the document information and throws if it is missing or not
 * buffered. The loaded model is then passed, with the link or attachment, to the matching
 * repository call.
 */
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Rdf;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Documents.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services
{
    public class DocumentRdfService : IDocumentRdfService
    {
        private readonly Lazy<Repositories.DocumentRdfRepostiory> documentRdfRepository;
        private readonly Lazy<DocumentRdfDataAdapter> documentInformationDataAdapter;
        public DocumentRdfService(Lazy<Repositories.DocumentRdfRepostiory> documentRdfRepository,
        Lazy<DocumentRdfDataAdapter> documentInformationDataAdapter)
        {
            this.documentRdfRepository = documentRdfRepository;
            this.documentInformationDataAdapter = documentInformationDataAdapter;
        }
        public void AddNewLink(int id, int year, RdfDocumentLink rdf)
        {
            var document = GetInfo(id, year);
            documentRdfRepository.Value.AddNewLink(document, rdf);
        }

        public void UpdateLink(int id, int year, RdfDocumentLink rdf)
        {
            var document = GetInfo(id, year);
            documentRdfRepository.Value.UpdateLink(document, rdf);
        }

        public void AddNewAttachment(int id, int year, RdfDocumentAttachment rdf)
        {
            var document = GetInfo(id, year);
            documentRdfRepository.Value.AddNewAttachment(document, rdf);
        }

        public void UpdateAttachment(int id, int year, RdfDocumentAttachment rdf)
        {
            var document = GetInfo(id, year);
            documentRdfRepository.Value.UpdateAttachment(document, rdf);
        }

        /// <summary>
        /// Throws DocumentNotFoundException when no information is found, and
        /// RdfFkDocumentNotBufferException with the document name when the source is anything other
        /// than Buffer. The returned model is what every repository call receives.
        /// </summary>
        private Models.FkDocumentInformationModel GetInfo(int documentId, int yearId)
        {
            var info = documentInformationDataAdapter.Value.GetDocumentInformation(documentId, yearId);
            if (info == null)
            {
                throw new DocumentNotFoundException(documentId, yearId);
            }
            if (info.DocumentSource != Interface.Enums.enumDocumentSource.Buffer)
            {
                throw new RdfFkDocumentNotBufferException(info.DocumentName);
            }

            return info;
        }
    }
}
