/*
 * Reads document types from the database behind the "FKF" SQL helper. It can fetch one type by
 * code within a year, or every type of a year. Procedure names are composed from the class
 * definition's schema and table name. For example, schema "dbo" and table "T" give
 * "dbo.essp_T_RetrieveByCodeAndYearOid". Only the oid lookup is disabled, while the base list read
 * is left as inherited.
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
	/// FkDocumentType With DataAdapter
	/// </summary>
	public class DocumentTypeDataAdapter : BaseReadOnlyDataAdapter<DocumentTypeModel>
	{
		public DocumentTypeDataAdapter(IUnityContainer unityContainer, [Dependency("FKF")] ISQLHelper sqlHelper)
			: base(unityContainer, sqlHelper)
		{
		}

		/// <summary>
		/// Throws because a document type is identified by code and year, not by oid alone.
		/// </summary>
		public override DocumentTypeModel GetObject(int oid) => throw new NotSupportedException();

		public DocumentTypeModel GetObject(string code, int yearOid)
		{
			var parameters = new List<SqlParameter>();
			// The code parameter is declared as NVarChar with size 50, so longer codes are sent
			// capped at 50 characters.
			parameters.Add(new SqlParameter("@Code", SqlDbType.NVarChar, 50) { Value = code });
			parameters.Add(new SqlParameter("@YearOid", SqlDbType.Int) { Value = yearOid });

			var sqlCommand = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveByCodeAndYearOid";
			return base.GetObject<DocumentTypeModel>(sqlCommand, parameters);
		}

		public List<DocumentTypeModel> GetListByYearOid(int yearOid)
		{
			var parameters = new List<SqlParameter>();
			parameters.Add(new SqlParameter("@YearOid", SqlDbType.Int) { Value = yearOid });

			// Same naming scheme as the single lookup; the result is the list the base class
			// builds from every row returned.
			var sqlCommand = ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveAllByYearOid";
			return base.GetList<DocumentTypeModel>(sqlCommand, parameters);
		}
	}
}
