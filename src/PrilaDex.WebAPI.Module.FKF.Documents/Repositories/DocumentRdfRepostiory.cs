/*
 * Stores web links and file attachments against an RDF record tied to an FK document, using stored
 * procedures through the "FKF" SQL helper. Each public method first finds the document's RDF id.
 * It then opens a serializable transaction on the shared connection container and creates the RDF
 * header row if none exists yet. Next it writes the link or attachment row and commits, or rolls
 * back and rethrows on any failure. Link content is the UTF-8 bytes of the URL itself, and
 * attachment content is decoded from base64. Both are stored with an uppercase MD5 hex string and
 * the current user id and session client name.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Security.Cryptography;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.DAL.Interfaces;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Rdf;
using PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Documents.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;
using PrilaDex.WebAPI.DAL;
using PrilaDex.WebAPI.Services;
using Unity;
using PrilaDex.WebAPI.Base.Interfaces;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Repositories
{
    public class DocumentRdfRepostiory
    {
        private readonly ISQLHelper sqlHelper;
        private readonly CurrentUserService currentUserService;
        private readonly DocumentRdfDataAdapter documentRdfDataAdapter;
        private readonly IConnectionContainer connectionContainer;
        private readonly ISessionFactory sessionFactory;

        /// <summary>
        /// The SQL helper is the one Unity registered under the name "FKF"; the other dependencies
        /// are resolved without a name.
        /// </summary>
        public DocumentRdfRepostiory([Dependency("FKF")] ISQLHelper sqlHelper,
            CurrentUserService currentUserService,
            DocumentRdfDataAdapter documentRdfDataAdapter,
            IConnectionContainer connectionContainer,
            ISessionFactory sessionFactory)
        {
            this.sqlHelper = sqlHelper;
            this.currentUserService = currentUserService;
            this.documentRdfDataAdapter = documentRdfDataAdapter;
            this.connectionContainer = connectionContainer;
            this.sessionFactory = sessionFactory;
        }

        /// <summary>
        /// Creates the RDF header row for a document and returns the new id that the stored
        /// procedure yields. Callers use that id for the link or attachment row in the same
        /// transaction. A null document name is sent as an empty string, while the type code,
        /// number and character are passed as they are.
        /// </summary>
        private int AddRdfDocument(FkDocumentInformationModel model)
        {
            var sqlParameters = new List<SqlParameter>
            {
                new SqlParameter("@DocumentId", SqlDbType.Int) { Value = model.Oid },
                new SqlParameter("@UserId", SqlDbType.Int) { Value = currentUserService.GetCurrentUserId() },
                new SqlParameter("@ClientName", SqlDbType.NVarChar) { Value = GetSessionClientName() },
                new SqlParameter("@FkDocumentGuid", SqlDbType.UniqueIdentifier) { Value = model.UID },
                new SqlParameter("@FkDocumentName", SqlDbType.NVarChar) { Value = model.DocumentName ?? string.Empty },
                new SqlParameter("@FkDocumentTypeCode", SqlDbType.NVarChar) { Value = model.DocumentTypeCode },
                new SqlParameter("@FkDocumentNumber", SqlDbType.NVarChar) { Value = model.DocumentNumber },
                new SqlParameter("@FkDocumentCharacter", SqlDbType.NVarChar) { Value = model.DocumentCharacter }
            };

            return sqlHelper.ExecuteSPInt("dbo.essp_WS_FKDocumentRdf_AddNew", sqlParameters);
        }

        /// <summary>
        /// Validating the URL first means an invalid link throws before any lookup or transaction
        /// is opened.
        /// </summary>
        public void AddNewLink(FkDocumentInformationModel documentInfo, RdfDocumentLink rdf)
        {
            ValidateURL(rdf.URL);

            // The lookup runs before the transaction begins; a value of zero or less is taken to
            // mean the document has no RDF header yet.
            int rdfId = documentRdfDataAdapter.GetRdfDocumentId(documentInfo.UID);

            // The new transaction is kept in a local variable and also assigned to the container.
            // Commit and rollback go through the container's property, while disposal in the
            // finally block uses the local reference.
            var transaction = connectionContainer.Transaction = connectionContainer.Connection.BeginTransaction(IsolationLevel.Serializable, nameof(AddNewLink));

            try
            {
                // Creating the header inside the transaction means a failed link insert also rolls
                // back the newly created header row.
                if (rdfId <= 0)
                {
                    rdfId = AddRdfDocument(documentInfo);
                }

                AddLinkToRdfDocument(rdf, rdfId);
                connectionContainer?.Transaction?.Commit();
                return;
            }
            catch
            {
                // The bare throw rethrows the original exception unchanged after the rollback, so
                // callers still see, for example, a missing-session exception.
                connectionContainer?.Transaction?.Rollback();
                throw;
            }
            finally
            {
                transaction.Dispose();
            }
        }

        /// <summary>
        /// Follows the same order as AddNewLink, including creating a header when none exists, but
        /// calls the update procedure for the link row.
        /// </summary>
        public void UpdateLink(FkDocumentInformationModel documentInfo, RdfDocumentLink rdf)
        {
            ValidateURL(rdf.URL);

            int rdfId = documentRdfDataAdapter.GetRdfDocumentId(documentInfo.UID);

            var transaction = connectionContainer.Transaction = connectionContainer.Connection.BeginTransaction(IsolationLevel.Serializable, nameof(UpdateLink));

            try
            {
                if (rdfId <= 0)
                {
                    rdfId = AddRdfDocument(documentInfo);
                }
                UpdateLinkToRdfDocument(rdf, rdfId);

                connectionContainer?.Transaction?.Commit();
                return;
            }
            catch
            {
                connectionContainer?.Transaction?.Rollback();
                throw;
            }
            finally
            {
                transaction.Dispose();
            }
        }

        private void AddLinkToRdfDocument(RdfDocumentLink rdf, int rdfId) 
        {
            sqlHelper.ExecuteSP("dbo.essp_WS_FKDocumentRdf_AddNewLink", PrepareLinkSqlParameters(rdf, rdfId));
        }

        private void UpdateLinkToRdfDocument(RdfDocumentLink rdf, int rdfId)
        {
            sqlHelper.ExecuteSP("dbo.essp_WS_FKDocumentRdf_UpdateLink",
                PrepareLinkSqlParameters(rdf, rdfId));
        }

        private List<SqlParameter> PrepareLinkSqlParameters(RdfDocumentLink rdf, int rdfId) 
        {
            var content = GetBytesFromUrl(rdf.URL);

            var sqlParameters = new List<SqlParameter>
            {
                new SqlParameter("@RdfDocumentId", SqlDbType.Int) { Value = rdfId },
                new SqlParameter("@Content", SqlDbType.VarBinary) { Value = content },
                new SqlParameter("@CRC", SqlDbType.NVarChar) { Value = CalculateCrcHexString(content) },
                new SqlParameter("@LinkDescription", SqlDbType.NVarChar) { Value = rdf.Description },
                new SqlParameter("@UserId", SqlDbType.Int) { Value = currentUserService.GetCurrentUserId() },
                new SqlParameter("@ClientName", SqlDbType.NVarChar) { Value = GetSessionClientName() }
            };

            return sqlParameters;
        }

        /// <summary>
        /// Unlike the link methods, there is no URL check here. Invalid base64 content surfaces
        /// only when parameters are built, inside the transaction, so it triggers a rollback.
        /// </summary>
        public void AddNewAttachment(FkDocumentInformationModel documentInfo, RdfDocumentAttachment rdf)
        {
            int rdfId = documentRdfDataAdapter.GetRdfDocumentId(documentInfo.UID);

            var transaction = connectionContainer.Transaction = connectionContainer.Connection.BeginTransaction(IsolationLevel.Serializable, nameof(AddNewAttachment));

            try
            {
                if (rdfId <= 0)
                {
                    rdfId = AddRdfDocument(documentInfo);
                }

                AddAttachmentToRdfDocument(rdf, rdfId);
                connectionContainer?.Transaction?.Commit();
                return;
            }
            catch
            {
                connectionContainer?.Transaction?.Rollback();
                throw;
            }
            finally
            {
                transaction.Dispose();
            }
        }

        /// <summary>
        /// Uses the same lookup, create-if-missing and commit or rollback sequence as
        /// AddNewAttachment, but calls the attachment update procedure.
        /// </summary>
        public void UpdateAttachment(FkDocumentInformationModel documentInfo, RdfDocumentAttachment rdf)
        {
            int rdfId = documentRdfDataAdapter.GetRdfDocumentId(documentInfo.UID);

            var transaction = connectionContainer.Transaction = connectionContainer.Connection.BeginTransaction(IsolationLevel.Serializable, nameof(UpdateAttachment));

            try
            {
                if (rdfId <= 0)
                {
                    rdfId = AddRdfDocument(documentInfo);
                }
                UpdateAttachmentToRdfDocument(rdf, rdfId);
                
                connectionContainer?.Transaction?.Commit();
                return;
            }
            catch
            {
                connectionContainer?.Transaction?.Rollback();
                throw;
            }
            finally
            {
                transaction.Dispose();
            }
        }

        private void AddAttachmentToRdfDocument(RdfDocumentAttachment rdf, int rdfId)
        {
            sqlHelper.ExecuteSP("dbo.essp_WS_FKDocumentRdf_AddNewAttachment", PrepareAttachmentSqlParameters(rdf, rdfId));
        }

        private void UpdateAttachmentToRdfDocument(RdfDocumentAttachment rdf, int rdfId)
        {
            sqlHelper.ExecuteSP("dbo.essp_WS_FKDocumentRdf_UpdateAttachment",
                PrepareAttachmentSqlParameters(rdf, rdfId));
        }

        private List<SqlParameter> PrepareAttachmentSqlParameters(RdfDocumentAttachment rdf, int rdfId)
        {
            var content = GetBytesFromBase64(rdf.Content);

            var sqlParameters = new List<SqlParameter>
            {
                new SqlParameter("@RdfDocumentId", SqlDbType.Int) { Value = rdfId },
                new SqlParameter("@Content", SqlDbType.VarBinary) { Value = content },
                new SqlParameter("@CRC", SqlDbType.NVarChar) { Value = CalculateCrcHexString(content) },
                new SqlParameter("@FileName", SqlDbType.NVarChar) { Value = rdf.FileName },
                new SqlParameter("@AttachmentDescription", SqlDbType.NVarChar) { Value = rdf.Description },
                new SqlParameter("@UserId", SqlDbType.Int) { Value = currentUserService.GetCurrentUserId() },
                new SqlParameter("@ClientName", SqlDbType.NVarChar) { Value = GetSessionClientName() }
            };

            return sqlParameters;
        }

        /// <summary>
        /// Only absolute URIs pass, so a relative path such as "/docs/a", an empty string or null
        /// throws RdfUrlLinkInvalidException carrying the given text.
        /// </summary>
        private void ValidateURL(string url) 
        {
            if (!System.Uri.TryCreate(url, System.UriKind.Absolute, out _))
            {
                throw new RdfUrlLinkInvalidException(url);
            }
        }

        private byte[] GetBytesFromUrl(string url)
        {
            return Encoding.UTF8.GetBytes(url);
        }

        /// <summary>
        /// The bare catch turns any decoding failure into the module's own exception, including
        /// malformed text, wrong padding and a null argument.
        /// </summary>
        private byte[] GetBytesFromBase64(string content)
        {
            try
            {
                return System.Convert.FromBase64String(content);
            }
            catch
            {
                throw new RdfBase64ContentAttachemntInvalidException();
            }
        }

        /// <summary>
        /// Throws UserMustBeLoggedException when no current session exists. This method is called
        /// while parameters are built, so a missing session also aborts the surrounding
        /// transaction.
        /// </summary>
        private string GetSessionClientName()
        {
            if (!sessionFactory.TryGetCurrentSession(out var session))
            {
                throw new UserMustBeLoggedException();
            }

            return session.ClientName;
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, so byte 10 becomes "0A" and an empty array
        /// gives an empty string. The capacity is set to exactly twice the array length.
        /// </summary>
        private string ByteArrayToHexString(byte[] ba) 
        { 
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba) 
            {
                hex.AppendFormat("{0:X2}", b); 
            } 
            
            return hex.ToString(); 
        }

        /// <summary>
        /// MD5 yields 16 bytes, so the returned string is always 32 uppercase hex characters
        /// whatever the input length. The provider is disposed as soon as the hash is computed.
        /// </summary>
        private string CalculateCrcHexString(byte[] bytes)
        {
            byte[] hashBytes;
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                hashBytes = md5.ComputeHash(bytes);
            }
            return ByteArrayToHexString(hashBytes);
        }
    }
}
