/*
 * Reads RDF document information from the database reached through the SQL helper registered under
 * the "FKF" name. It does this only through two fixed stored procedures. The base class's lookup
 * by oid and its full-list read are disabled, so callers must use the keyed methods.
 */
namespace PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters
{
    using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SqlClient;

	using PrilaDex.WebAPI.DAL.Adapters;
	using PrilaDex.WebAPI.DAL.Interfaces;
	using PrilaDex.WebAPI.Module.FKF.Documents.Models;

	using Unity;

	/// <summary>
	/// FkDocumentInformationModel With DataAdapter
	/// </summary>
	public class DocumentRdfDataAdapter : BaseReadOnlyDataAdapter<FkDocumentInformationModel>
	{
		public DocumentRdfDataAdapter(IUnityContainer unityContainer, [Dependency("FKF")] ISQLHelper sqlHelper)
			: base(unityContainer, sqlHelper)
		{
		}

		/// <summary>
		/// Throws on purpose, so that a document is looked up only by document and year.
		/// </summary>
		public override FkDocumentInformationModel GetObject(int oid) => throw new NotSupportedException();

		/// <summary>
		/// Throws so that the whole table is never listed through the base class.
		/// </summary>
		public override List<FkDocumentInformationModel> GetList() => throw new NotSupportedException();

		public FkDocumentInformationModel GetDocumentInformation(int documentId, int yearId)
		{
			var sqlParameters = new List<SqlParameter>()
			{
				new SqlParameter("@DocumentId", SqlDbType.Int) { Value = documentId },
				new SqlParameter("@DocumentYearId", SqlDbType.Int) { Value = yearId }
			};

			// Returns the single model that the base class builds from this procedure's result for
			// the given document and year pair.
			return base.GetObject<FkDocumentInformationModel>("dbo.essp_WS_FKDocumentRdf_RetrieveDocumentInformationByIdAndYear", sqlParameters);
		}

		public int GetRdfDocumentId(Guid fkDocumentGuid)
		{
			var sqlParameters = new List<SqlParameter>()
			{
				new SqlParameter("@FkDocumentGuid", SqlDbType.UniqueIdentifier) { Value = fkDocumentGuid },
			};

			// Returns the integer the procedure yields for the GUID. It does no checking of its
			// own for a missing match.
			return SQLHelper.ExecuteSPInt("dbo.essp_WS_FKDocumentRdf_RetrieveByFkDocumentGuid", sqlParameters);
		}
	}
}
