/*
 * Declares the contracts of four Web API controllers for accounting documents. They cover reading
 * documents and their dictionaries, issuing new documents in four request shapes, and adding or
 * updating a document's attachments and links. Every member returns IHttpActionResult, so status
 * codes and payload types are set by the implementing classes. Each issue shape gets an AddNew and
 * Validate pair that take the same view model, so a caller can check a request before adding it.
 * Attachment and link members address a document by both documentId and yearId.
 */
using System;
using System.Web.Http;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Rdf;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Transactions;

namespace PrilaDex.WebAPI.Interface.FKF.Documents.Interfaces
{
    public interface IFKDocumentsController
    {
        IHttpActionResult Get();
        /// <summary>
        /// A single document is addressed by its id together with yearId; GetV2 takes the same
        /// pair.
        /// </summary>
        IHttpActionResult Get(int id, int yearId);
        IHttpActionResult GetV2(int id, int yearId);
        /// <summary>
        /// dateFrom and dateTo default to null, so a caller may leave out either bound or both; how
        /// a null bound narrows the result is up to the implementation.
        /// </summary>
        IHttpActionResult GetFromBuffer(int yearId, DateTime? dateFrom = null, DateTime? dateTo = null);
        IHttpActionResult GetFromAccountingBooks(int yearId, DateTime? dateFrom = null, DateTime? dateTo = null);
        IHttpActionResult GetFromSchemes(int yearId, DateTime? dateFrom = null, DateTime? dateTo = null);
        /// <summary>
        /// These overloads repeat the buffer, accounting-book and scheme queries with a
        /// contractorPosition. A call whose second argument is an int binds here rather than to the
        /// date-only form.
        /// </summary>
        IHttpActionResult GetFromBuffer(int yearId, int contractorPosition, DateTime? dateFrom = null, DateTime? dateTo = null);
        IHttpActionResult GetFromAccountingBooks(int yearId, int contractorPosition, DateTime? dateFrom = null, DateTime? dateTo = null);
        IHttpActionResult GetFromSchemes(int yearId, int contractorPosition, DateTime? dateFrom = null, DateTime? dateTo = null);
        /// <summary>
        /// Each dictionary getter comes in a form without yearId and a form with yearId.
        /// </summary>
        IHttpActionResult GetDocumentFeatures();
        IHttpActionResult GetDocumentFeatures(int yearId);
        IHttpActionResult GetDocumentRecordFeatures();
        IHttpActionResult GetDocumentRecordFeatures(int yearId);
        IHttpActionResult GetDocumentTypes();
        IHttpActionResult GetDocumentTypes(int yearId);
        IHttpActionResult GetMarkers();
        IHttpActionResult GetTransactionMarkers();
        /// <summary>
        /// Paging takes a page and a size together with an enumOrderByType ordering.
        /// </summary>
        IHttpActionResult GetPagedDocument(int page, int size, enumOrderByType orderBy);
        IHttpActionResult GetDocumentTransactions(FilterDocumentTransactions filterDocumentTransactions);
    }

    public interface IFKDocumentsIssueController
    {
        /// <summary>
        /// The four shapes have the same method names and differ only by the parameter's namespace,
        /// so the overload is chosen from the static type of the argument.
        /// </summary>
        IHttpActionResult AddNew(ViewModels.Issue.Simple.DocumentIssue documentIssue);
        IHttpActionResult Validate(ViewModels.Issue.Simple.DocumentIssue documentIssue);
        IHttpActionResult AddNew(ViewModels.Issue.Custom.DocumentIssue documentIssue);
        IHttpActionResult Validate(ViewModels.Issue.Custom.DocumentIssue documentIssue);
        IHttpActionResult AddNew(ViewModels.Issue.SaleInvoice.DocumentIssue documentIssue);
        IHttpActionResult Validate(ViewModels.Issue.SaleInvoice.DocumentIssue documentIssue);
        IHttpActionResult AddNew(ViewModels.Issue.PurchaseInvoice.DocumentIssue documentIssue);
        IHttpActionResult Validate(ViewModels.Issue.PurchaseInvoice.DocumentIssue documentIssue);
    }

    public interface IFKDocumentAttachmentsController
    {
        /// <summary>
        /// AddNew and Update take the same body type and the same document address.
        /// </summary>
        IHttpActionResult AddNew(int documentId, int yearId, RdfDocumentAttachment newDocumentAttachment);
        IHttpActionResult Update(int documentId, int yearId, RdfDocumentAttachment newDocumentAttachment);
    }

    public interface IFKDocumentLinksController
    {
        /// <summary>
        /// Links follow the same AddNew/Update pattern as attachments, with an RdfDocumentLink
        /// body.
        /// </summary>
        IHttpActionResult AddNew(int documentId, int yearId, RdfDocumentLink newDocumentLink);
        IHttpActionResult Update(int documentId, int yearId, RdfDocumentLink newDocumentLink);
    }
}
