/*
 * Reads FK configuration from the "FKF" database: accounting schemes with their positions,
 * document types with their VAT registries, and lookups of dictionary positions, dimensions and
 * dimension existence. Commands come from the Commands constants rather than from procedure names
 * built from the class definition. Parent rows are read first into a data set table named "A",
 * then one further query per parent loads that parent's children. Two parents, for example, cost
 * three round trips. The base class's oid lookup and list read are not overridden here.
 */
namespace PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SqlClient;

	using PrilaDex.WebAPI.DAL.Adapters;
	using PrilaDex.WebAPI.DAL.Interfaces;
	using PrilaDex.WebAPI.Interface.Enums.FKConfigurator;
	using PrilaDex.WebAPI.Module.FKF.Documents.Models;
	using PrilaDex.WebAPI.Module.FKF.Documents.SQL;

	using Unity;

	/// <summary>
	/// Fk Settings With DataAdapter
	/// </summary>
	public class FkSettingsDataAdapter : BaseReadOnlyDataAdapter<BusinessObjectAccountingSchemeModel>
	{
		public FkSettingsDataAdapter(IUnityContainer unityContainer, [Dependency("FKF")] ISQLHelper sqlHelper)
			: base(unityContainer, sqlHelper)
		{
		}

		/// <summary>
		/// Returns every scheme matching the code, each with its positions attached. No match gives
		/// an empty list, not null.
		/// </summary>
		public List<BusinessObjectAccountingSchemeModel> GetAccountingScheme(string code)
		{
			var accountingSchemes = new List<BusinessObjectAccountingSchemeModel>();
			var parameters = new List<SqlParameter>() { new SqlParameter("@Code", SqlDbType.NVarChar) { Value = code } };
			using (DataSet ds = SQLHelper.GetDataSetCommand(Commands.FkAccountingScheme_RetrieveByCode, "A", parameters))
			{
				// A null data set skips loading and leaves the list empty. When a data set is
				// returned, a table named "A" is expected in it.
				if (ds?.Tables["A"].Rows != null)
				{
					foreach (DataRow dr in ds.Tables["A"].Rows)
					{
						accountingSchemes.Add(CreateAndLoad<BusinessObjectAccountingSchemeModel>(dr));
					}
				}
			}

			foreach (var accountingScheme in accountingSchemes)
			{
				// The null-conditional skips a null entry entirely, including its position query.
				// Positions must already be a list for AddRange to succeed.
				accountingScheme?.Positions.AddRange(getPositions(accountingScheme.Oid));
			}

			return accountingSchemes;

			// Local helper that runs one position query per scheme id and returns an empty list
			// when nothing comes back.
			List<BusinessObjectAccountingSchemePositionModel> getPositions(int accountingSchemeId)
			{
				var positionParameters = new List<SqlParameter>() { new SqlParameter("@AccountingSchemeId", SqlDbType.Int) { Value = accountingSchemeId } };
				var accountingSchemePositions = new List<BusinessObjectAccountingSchemePositionModel>();
				using (DataSet ds = SQLHelper.GetDataSetCommand(Commands.FkAccountingSchemePosition_RetrieveByAccountingSchemeId, "A", positionParameters))
				{
					if (ds?.Tables["A"].Rows != null)
					{
						foreach (DataRow dr in ds.Tables["A"].Rows)
						{
							accountingSchemePositions.Add(CreateAndLoad<BusinessObjectAccountingSchemePositionModel>(dr));
						}
					}
				}

				return accountingSchemePositions;
			}
		}

		/// <summary>
		/// Loads the document types for a code, then fills each type's VatRegistries through a
		/// separate query per type.
		/// </summary>
		public List<BusinessObjectDocumentTypeModel> GetDocumentTypeByCode(string code)
		{
			var actDocumentTypes = new List<BusinessObjectDocumentTypeModel>();
			var parameters = new List<SqlParameter>() { new SqlParameter("@Code", SqlDbType.NVarChar) { Value = code } };
			using (DataSet ds = SQLHelper.GetDataSetCommand(Commands.FkDocumentType_RetrieveByCode, "A", parameters))
			{
				if (ds?.Tables["A"].Rows != null)
				{
					foreach (DataRow dr in ds.Tables["A"].Rows)
					{
						actDocumentTypes.Add(CreateAndLoad<BusinessObjectDocumentTypeModel>(dr));
					}
				}
			}

			foreach (var actDocumentType in actDocumentTypes)
			{
				actDocumentType?.VatRegistries.AddRange(GetVatRegistries(actDocumentType.Oid));
			}

			return actDocumentTypes;
		}

		/// <summary>
		/// Same two-step load as GetDocumentTypeByCode, but filtered by feature instead of code.
		/// </summary>
		public List<BusinessObjectDocumentTypeModel> GetDocumentTypeByFeature(string feature)
		{
			var actDocumentTypes = new List<BusinessObjectDocumentTypeModel>();
			var parameters = new List<SqlParameter>() { new SqlParameter("@Feature", SqlDbType.NVarChar) { Value = feature } };
			using (DataSet ds = SQLHelper.GetDataSetCommand(Commands.FkDocumentType_RetrieveByFeature, "A", parameters))
			{
				if (ds?.Tables["A"].Rows != null)
				{
					foreach (DataRow dr in ds.Tables["A"].Rows)
					{
						actDocumentTypes.Add(CreateAndLoad<BusinessObjectDocumentTypeModel>(dr));
					}
				}
			}

			foreach (var actDocumentType in actDocumentTypes)
			{
				actDocumentType?.VatRegistries.AddRange(GetVatRegistries(actDocumentType.Oid));
			}

			return actDocumentTypes;
		}

		/// <summary>
		/// Same two-step load, filtered by both code and feature in one query.
		/// </summary>
		public List<BusinessObjectDocumentTypeModel> GetDocumentTypeByCodeAndFeature(string code, string feature)
		{
			var actDocumentTypes = new List<BusinessObjectDocumentTypeModel>();
			var parameters = new List<SqlParameter>()
			{
				new SqlParameter("@Code", SqlDbType.NVarChar) { Value = code },
				new SqlParameter("@Feature", SqlDbType.NVarChar) { Value = feature }
			};
			using (DataSet ds = SQLHelper.GetDataSetCommand(Commands.FkDocumentType_RetrieveByCodeAndFeature, "A", parameters))
			{
				if (ds?.Tables["A"].Rows != null)
				{
					foreach (DataRow dr in ds.Tables["A"].Rows)
					{
						actDocumentTypes.Add(CreateAndLoad<BusinessObjectDocumentTypeModel>(dr));
					}
				}
			}

			foreach (var actDocumentType in actDocumentTypes)
			{
				actDocumentType?.VatRegistries.AddRange(GetVatRegistries(actDocumentType.Oid));
			}

			return actDocumentTypes;
		}

		/// <summary>
		/// Shared by the three document-type reads. It returns the VAT registries of one type, or
		/// an empty list when the data set is null.
		/// </summary>
		private List<BusinessObjectDocumentTypeVatRegistryModel> GetVatRegistries(int documentTypeId)
		{
			var parameters = new List<SqlParameter> { new SqlParameter("@DocumentTypeId", SqlDbType.Int) { Value = documentTypeId } };
			var actDocumentTypeVatRegistries = new List<BusinessObjectDocumentTypeVatRegistryModel>();
			using (DataSet ds = SQLHelper.GetDataSetCommand(Commands.FkDocumentTypeVatRegistry_RetrieveByDocumentTypeId, "A", parameters))
			{
				if (ds?.Tables["A"].Rows != null)
				{
					foreach (DataRow dr in ds.Tables["A"].Rows)
					{
						actDocumentTypeVatRegistries.Add(CreateAndLoad<BusinessObjectDocumentTypeVatRegistryModel>(dr));
					}
				}
			}

			return actDocumentTypeVatRegistries;
		}

		/// <summary>
		/// A null code returns null without touching the database. Otherwise the enum is sent as
		/// its integer value and the procedure's string result is returned.
		/// </summary>
		public string GetPosition(string code, DictionaryType type)
		{
			if (code is null)
			{
				return default;
			}

			var parameters = new List<SqlParameter>() { new SqlParameter("@Code", SqlDbType.NVarChar) { Value = code }, new SqlParameter("@Type", SqlDbType.Int) { Value = (int)type } };
			return SQLHelper.ExecuteCommandString(Commands.FkDictionaryElements_RetrievePosition_ByCodeAndType, parameters);
		}

		/// <summary>
		/// Same null short-circuit and parameters as GetPosition, but it calls the dimension
		/// procedure.
		/// </summary>
		public string GetDimension(string code, DictionaryType type)
		{
			if (code is null)
			{
				return default;
			}

			var parameters = new List<SqlParameter>() { new SqlParameter("@Code", SqlDbType.NVarChar) { Value = code }, new SqlParameter("@Type", SqlDbType.Int) { Value = (int)type } };
			return SQLHelper.ExecuteCommandString(Commands.FkDictionaryElements_RetrieveDimension_ByCodeAndType, parameters);
		}

		public bool CheckIsDimensionExist(string dimensionCode, int dimensionIndex)
		{
			var parameters = new List<SqlParameter>
			{
				new SqlParameter("@Code", SqlDbType.NVarChar) { Value = dimensionCode },
				new SqlParameter("@Index", SqlDbType.Int) { Value = dimensionIndex }
			};
			var isDimensionExist = SQLHelper.ExecuteCommand(Commands.FkDimensions_IsExistsByCodeAndIndex, parameters);
			// Convert.ToBoolean maps the command's result to a bool; when that result is numeric,
			// zero gives false and any other value gives true.
			return Convert.ToBoolean(isDimensionExist);
		}
	}
}
