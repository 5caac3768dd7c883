/*
 * Reads FKF document data through stored procedures. Every method builds the procedure name from
 * the class definition's schema, then ".essp_", the table name and a fixed suffix, so with table
 * WS_FKDocuments GetListElems calls Schema.essp_WS_FKDocuments_RetrieveAll. Arguments are packed
 * as typed SqlParameter objects. List queries hand them to the inherited GetList<T>, which maps
 * the rows onto the requested model. Count queries call SQLHelper.ExecuteSPInt and get back a
 * single integer. The adapter keeps no state of its own between calls, so the methods can be
 * called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PrilaDex.WebAPI.DAL.Adapters;
using PrilaDex.WebAPI.DAL.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;
using Unity;
using PrilaDex.WebAPI.Module.FKF.Common.Models;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Transactions;

namespace PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters
{
    public class DocumentDataAdapter : BaseReadOnlyDataAdapter<DocumentModel>
    {
        /// <summary>
        /// Dependency("FKF") makes Unity inject the SQL helper registered under that name, so every
        /// procedure below runs through that registration.
        /// </summary>
        public DocumentDataAdapter(
            IUnityContainer unityContainer,
            [Dependency("FKF")] ISQLHelper sqlHelper) : base(unityContainer, sqlHelper)
        {

        }

        /// <summary>
        /// Sends an empty parameter list, so the procedure gets no filters and its full result set
        /// is returned.
        /// </summary>
        public List<DocumentListElementModel> GetListElems()
        {
            var parameters = new List<SqlParameter>();
            var procedureFullName = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveAll";
            return GetList<DocumentListElementModel>(procedureFullName, parameters);
        }

        /// <summary>
        /// Both dates are cut to their day with .Date and sent as SQL date, so any time of day is
        /// dropped: a dateTo late in the evening goes out as that same day, and whether boundary
        /// days are included is decided inside the procedure. The source enum is sent as its
        /// integer value.
        /// </summary>
        public List<DocumentListElementModel> GetListElemsByYearOidAndSourceWithinDateRange(int yearOid, enumDocumentSource source, DateTime dateFrom, DateTime dateTo)
        {
            var parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@YearOid", SqlDbType.Int) { Value = yearOid });
            parameters.Add(new SqlParameter("@Source", SqlDbType.Int) { Value = (int)source });
            parameters.Add(new SqlParameter("@DateFrom", SqlDbType.Date) { Value = dateFrom.Date });
            parameters.Add(new SqlParameter("@DateTo", SqlDbType.Date) { Value = dateTo.Date });
            var procedureFullName = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveAllByYearOidAndSourceWithinDateRange";
            return GetList<DocumentListElementModel>(procedureFullName, parameters);
        }

        /// <summary>
        /// Uses the same filters as the previous method plus the contractor position. Parameter
        /// names must match the procedure's own, so renaming one here breaks the call.
        /// </summary>
        public List<DocumentListElementModel> GetListElemsByYearOidAndSourceAndContractorPositionWithinDateRange(
            int yearOid,
            enumDocumentSource source,
            int contractorPosition,
            DateTime dateFrom,
            DateTime dateTo)
        {
            var parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@YearOid", SqlDbType.Int) { Value = yearOid });
            parameters.Add(new SqlParameter("@Source", SqlDbType.Int) { Value = (int)source });
            parameters.Add(new SqlParameter("@ContractorPosition", SqlDbType.Int) { Value = contractorPosition });
            parameters.Add(new SqlParameter("@DateFrom", SqlDbType.Date) { Value = dateFrom.Date });
            parameters.Add(new SqlParameter("@DateTo", SqlDbType.Date) { Value = dateTo.Date });
            var procedureFullName = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveAllByYearOidAndSourceAndContractorPositionWithinDateRange";
            return GetList<DocumentListElementModel>(procedureFullName, parameters);
        }

        /// <summary>
        /// Unlike the list queries, source arrives as a plain int and is sent unchanged. The count
        /// comes back as the procedure's integer result through ExecuteSPInt.
        /// </summary>
        public int GetCountByYearOidAndSourceAndDocumentNumber(int yearOid, int source, string documentNumber)
        {
            var procedureFullName = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveCountByYearOidAndSourceAndDocumentNumber";

            var parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@YearOid", SqlDbType.Int) { Value = yearOid });
            parameters.Add(new SqlParameter("@Source", SqlDbType.Int) { Value = source });
            parameters.Add(new SqlParameter("@DocumentNumber", SqlDbType.NVarChar) { Value = documentNumber });

            var result = SQLHelper.ExecuteSPInt(procedureFullName, parameters);
            return result;
        }

        /// <summary>
        /// The two marker queries take no parameters and differ only in the procedure suffix; both
        /// return MarkerModel rows.
        /// </summary>
        public List<MarkerModel> GetMarkers()
        {
            var parameters = new List<SqlParameter>();
            var procedureFullName = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveMarkers";
            return GetList<MarkerModel>(procedureFullName, parameters);
        }



        public List<MarkerModel> GetTransactionMarkers()
        {
            var parameters = new List<SqlParameter>();
            var procedureFullName = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveTransactionMarkers";
            return GetList<MarkerModel>(procedureFullName, parameters);
        }

        /// <summary>
        /// Looks up the documents related to one document within one year. Both ids are plain ints,
        /// so there is no null case.
        /// </summary>
        public List<DocumentRelationModel> GetDocumentRelations(int documentOid, int yearOid)
        {
            var parameters = new List<SqlParameter>(){
                new SqlParameter("@DocumentOid", SqlDbType.Int) { Value = documentOid },
                new SqlParameter("@YearOid", SqlDbType.Int){Value = yearOid}
            };
            var procedureFullName = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveDocumentRelationsByDocumentOidAndYearOid";
            var ret = GetList<DocumentRelationModel>(procedureFullName, parameters);
            return ret;
        }

        /// <summary>
        /// page and limitPerPage are sent as given. How the offset is worked out, and whether pages
        /// count from zero or one, is up to the procedure. A caller can pair this with
        /// GetDocumentsCount to size the pages: 45 documents at 20 per page gives 3 pages.
        /// </summary>
        public List<DocumentListElementModel> GetPagedDocument(int page, int limitPerPage, enumOrderByType orderByType)
        {
            var parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@Page", SqlDbType.Int) { Value = page });
            parameters.Add(new SqlParameter("@Limit", SqlDbType.Int) { Value = limitPerPage });
            parameters.Add(new SqlParameter("@OrderBy", SqlDbType.Int) { Value = orderByType });

            var procedureFullName = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrievePagedDocument";
            var documents = GetList<DocumentListElementModel>(procedureFullName, parameters);

            return documents;
        }

        /// <summary>
        /// Returns the single integer from the count procedure; no filters are sent.
        /// </summary>
        public int GetDocumentsCount()
        {
            var procedureFullName = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveDocumentsCount";
            return SQLHelper.ExecuteSPInt(procedureFullName, null);
        }

        public List<DocumentSettlementModel> RetrieveTransactions(
            string documentNumber,
            int yearId,
            int? contractorId,
            DateTime? transactionIssueDate,
            enumTransactionVisibility enumTransactionVisibility)
        {
            // Each optional filter is sent as DBNull.Value when it is null, so the procedure
            // receives SQL NULL for it. The (object) cast is needed because ?? requires both sides
            // to share a type.
            var parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@DocumentNumber", SqlDbType.NVarChar)
                { Value = (object)documentNumber ?? DBNull.Value });
            parameters.Add(new SqlParameter("@YearId", SqlDbType.Int) { Value = yearId });
            parameters.Add(new SqlParameter("@Contractor", SqlDbType.Int) { Value = (object)contractorId ?? DBNull.Value });
            // Sent as DateTime rather than Date, so unlike the range queries above the time of day
            // is kept.
            parameters.Add(new SqlParameter("@TransactionIssueDate", SqlDbType.DateTime) { Value = (object)transactionIssueDate ?? DBNull.Value });
            // The visibility enum is sent as its integer value.
            parameters.Add(new SqlParameter("@TransactionVisibility", SqlDbType.Int) { Value = (int)enumTransactionVisibility });

            var procedureFullName = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveTransactions";

            return GetList<DocumentSettlementModel>(procedureFullName, parameters);
        }
    }
}
