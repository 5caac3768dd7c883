/*
 * Reads feature rows for documents and for document records from the "FKF" database. Each kind can
 * be read for all years or for one year, and the class can also ask whether a feature exists for a
 * given oid and year. Every stored procedure name is composed from the class definition's schema
 * and table name plus a fixed suffix. Renaming the table in the class definition therefore changes
 * every procedure called here. The base class's oid lookup and full-list read are disabled, so the
 * document and record methods are the only way in.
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
	/// FkDocument &amp; FkDocumentRecord With DataAdapter
	/// Basic of FkDocument List
	/// </summary>
	public class FeatureDataAdapter : BaseReadOnlyDataAdapter<FeatureModel>
	{
		public FeatureDataAdapter(IUnityContainer unityContainer, [Dependency("FKF")] ISQLHelper sqlHelper)
			: base(unityContainer, sqlHelper)
		{
		}

		/// <summary>
		/// Throws so that callers must choose explicitly between document and record features.
		/// </summary>
		public override List<FeatureModel> GetList() => throw new NotSupportedException();

		public override FeatureModel GetObject(int oid) => throw new NotSupportedException();

		/// <summary>
		/// Sends an empty parameter list, so the procedure returns features across all years.
		/// </summary>
		public List<FeatureModel> GetListOfDocuments()
		{
			var parameters = new List<SqlParameter>();
			var sqlCommand = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveAllOfDocuments";

			return base.GetList<FeatureModel>(sqlCommand, parameters);
		}

		public List<FeatureModel> GetListOfDocuments(int yearOid)
		{
			var parameters = new List<SqlParameter>();
			parameters.Add(new SqlParameter("@YearOid", SqlDbType.Int) { Value = yearOid });

			var sqlCommand = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveAllOfDocumentsByYearOid";

			return base.GetList<FeatureModel>(sqlCommand, parameters);
		}

		/// <summary>
		/// Same as the document variant, but it calls the procedure for document records.
		/// </summary>
		public List<FeatureModel> GetListOfDocumentRecords()
		{
			var parameters = new List<SqlParameter>();
			var sqlCommand = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveAllOfDocumentRecords";

			return base.GetList<FeatureModel>(sqlCommand, parameters);
		}

		/// <summary>
		/// Year-filtered form of the record query.
		/// </summary>
		public List<FeatureModel> GetListOfDocumentRecords(int yearOid)
		{
			var parameters = new List<SqlParameter>();
			parameters.Add(new SqlParameter("@YearOid", SqlDbType.Int) { Value = yearOid });

			var sqlCommand = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveAllOfDocumentRecordsByYearOid";

			return base.GetList<FeatureModel>(sqlCommand, parameters);
		}

		public int IsDocumentFeatureExist(int oid, int yearOid, bool onlyBuffer)
		{
			var sqlCommand = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_IsExistOfDocumentByOidAndYearOid";

			var parameters = new List<SqlParameter>();
			parameters.Add(new SqlParameter("@Oid", SqlDbType.Int) { Value = oid });
			parameters.Add(new SqlParameter("@YearOid", SqlDbType.NVarChar) { Value = yearOid });
			parameters.Add(new SqlParameter("@BufferOnly", SqlDbType.Bit) { Value = onlyBuffer });

			return SQLHelper.ExecuteSPInt(sqlCommand, parameters);
		}

		/// <summary>
		/// Mirrors IsDocumentFeatureExist, with the same parameters and return handling, but runs
		/// against the document-record existence procedure.
		/// </summary>
		public int IsDocumentRecordFeatureExist(int oid, int yearOid, bool onlyBuffer)
		{
			var sqlCommand = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_IsExistOfDocumentRecordByOidAndYearOid";

			var parameters = new List<SqlParameter>();
			parameters.Add(new SqlParameter("@Oid", SqlDbType.Int) { Value = oid });
			parameters.Add(new SqlParameter("@YearOid", SqlDbType.NVarChar) { Value = yearOid });
			parameters.Add(new SqlParameter("@BufferOnly", SqlDbType.Bit) { Value = onlyBuffer });

			return SQLHelper.ExecuteSPInt(sqlCommand, parameters);
		}
	}
}
