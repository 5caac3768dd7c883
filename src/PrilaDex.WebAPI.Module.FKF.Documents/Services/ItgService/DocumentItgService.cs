/*
 * Loads one FK document for a given year through a pooled ITG connection and returns it in the
 * V2026_1 response shape. It first checks that the year exists. It then opens the year's buffer
 * and loads the document by id through the inherited synchronous validation, and fails on a bad
 * result or an empty id. Finally it maps the document with its error messages and relations from
 * the database. The ITG document and error objects are disposed whether or not loading succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Core.Services;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.ITGConnection.Interfaces;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Common.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Common.Helpers;
using PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Documents.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;
using IDocumentService = PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1.IDocumentService;
using IDocumentMapper = PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1.IDocumentMapper;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services.ItgService
{
    public class DocumentItgService : FKValidationService, IDocumentService
    {
        private readonly IItgConnectionPool _itgConnectionPool;
        private readonly Lazy<YearDataAdapter> _yearDataAdapter;
        private readonly Lazy<DocumentDataAdapter> documentDataAdapter;
        private readonly IDocumentMapper _documentMapper;
        private readonly IDocumentErrorMapper documentErrorMapper;
        private readonly IDocumentRelationMapper documentRelationMapper;

        public DocumentItgService(
            IItgConnectionPool itgConnectionPool,
            Lazy<YearDataAdapter> yearDataAdapter,
            Lazy<DocumentDataAdapter> documentDataAdapter,
            IDocumentMapper documentMapper,
            IDocumentErrorMapper documentErrorMapper,
            IDocumentRelationMapper documentRelationMapper)
        {
            _itgConnectionPool = itgConnectionPool;
            _yearDataAdapter = yearDataAdapter;
            this.documentDataAdapter = documentDataAdapter;
            _documentMapper = documentMapper;
            this.documentErrorMapper = documentErrorMapper;
            this.documentRelationMapper = documentRelationMapper;
        }

        public DocumentV2026_1Response GetDocument(DocumentIdentifier documentIdentifier)
        {
            // A negative result from IsExist is treated as a missing year and stops before any ITG
            // connection is used.
            if (_yearDataAdapter.Value.IsExist(documentIdentifier.YearId) < 0)
            {
                throw new YearNotFoundException(documentIdentifier.YearId);
            }

            DocumentV2026_1Response document = null;
            // Both nErr and document are captured by the lambda and set inside it. The method
            // returns whatever document holds once PerformAction finishes.
            int nErr = 0;
            _itgConnectionPool.PerformAction(service =>
            {
                CPDokument cdok = null;
                CDocErrors cErr = null;
                try
                {
                    // The open key is the year id followed by ";BUFOR", so year 12 becomes
                    // "12;BUFOR".
                    cdok = service.CreateAndOpenDokument($"{documentIdentifier.YearId};BUFOR");
                    cErr = service.CreateDocErrors();

                    cdok.Clear();
                    // The result is checked against 1 as success. Any other value throws with the
                    // ModelState inherited from FKValidationService.
                    nErr = ValidateSync(cdok.GetByID, documentIdentifier.Id);

                    if (nErr != 1)
                    {
                        throw new ModelStateIsInvalidException(ModelState);
                    }

                    // An id field of 0 after loading means no document matched, which is reported
                    // as not found with both the document id and the year.
                    if (cdok["id"] == 0)
                    {
                        throw new Common.Exceptions.DocumentNotFoundException(documentIdentifier.Id,
                            documentIdentifier.YearId);
                    }

                    // Validate runs on the loaded document before mapping. The errors object
                    // created above is then mapped into FKMessages.
                    cdok.Validate();
                    document = _documentMapper.Map(cdok);
                    
                    if (document != null)
                    {
                        document.FKMessages =  documentErrorMapper.Map(cErr);
                    }

                    // The matched error text is removed only when the document has a number and
                    // the database holds at most one document with that year, source and number.
                    // So a single stored copy does not keep that error.
                    if (!string.IsNullOrWhiteSpace(document.DocumentNumber) &&
                        documentDataAdapter.Value.GetCountByYearOidAndSourceAndDocumentNumber(document.YearId, (int)document.Source, document.DocumentNumber) <= 1)
                    {
                        document.FKMessages?.RemoveAll(x =>
                            x.Type == enumFKDocumentMessageType.Error &&
                            x.Message.Contains("Dokument o podanym numerze został już wprowadzony do bufora. Znaleziony duplikat"));
                    }

                    // Relations come from the database adapter rather than from the ITG document,
                    // using the identifier's id and year.
                    List<DocumentRelationModel> rel = documentDataAdapter.Value.GetDocumentRelations(documentIdentifier.Id, documentIdentifier.YearId);
                    document.Relations = documentRelationMapper.Map(rel);
                }
                finally
                {
                    // Both ITG objects are disposed here even when an exception ends the load
                    // early. The null checks cover failures that happen before either object was
                    // created.
                    cdok?.Dispose();
                    cErr?.Dispose();
                }
            });

            return document;
        }
    }
}
