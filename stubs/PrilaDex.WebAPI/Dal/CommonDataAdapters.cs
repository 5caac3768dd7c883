// Stand-in for the FK common module's data adapters (PrilaDex.WebAPI.Module.FKF.Common.DataAdapters, not available
// here): the existence checks the module calls, each one a function of the PostgreSQL database (stubs/sql).
// Each answers the found id; when there is none, -1 for a year or currency table (callers test < 0) and 0 for the
// others (callers test <= 0 or == 0).
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PrilaDex.WebAPI.DAL.Interfaces;
using Unity;

namespace PrilaDex.WebAPI.Module.FKF.Common.DataAdapters
{
    public class YearDataAdapter
    {
        private readonly ISQLHelper _sqlHelper;

        public YearDataAdapter([Dependency("FKF")] ISQLHelper sqlHelper)
        {
            _sqlHelper = sqlHelper;
        }

        public int IsExist(int yearId)
        {
            return _sqlHelper.ExecuteSPInt("dbo.essp_WS_FKYears_IsExist",
                new List<SqlParameter> { new SqlParameter("@YearId", SqlDbType.Int) { Value = yearId } });
        }
    }

    public class CurrencyTableDataAdapter
    {
        private readonly ISQLHelper _sqlHelper;

        public CurrencyTableDataAdapter([Dependency("FKF")] ISQLHelper sqlHelper)
        {
            _sqlHelper = sqlHelper;
        }

        public int IsExist(int currencyTableId, string currency)
        {
            return _sqlHelper.ExecuteSPInt("dbo.essp_WS_FKCurrencyTables_IsExist", new List<SqlParameter>
            {
                new SqlParameter("@CurrencyTableId", SqlDbType.Int) { Value = currencyTableId },
                new SqlParameter("@Currency", SqlDbType.NVarChar) { Value = currency }
            });
        }
    }

    public class IsExistDataAdapter
    {
        private readonly ISQLHelper _sqlHelper;

        public IsExistDataAdapter([Dependency("FKF")] ISQLHelper sqlHelper)
        {
            _sqlHelper = sqlHelper;
        }

        public int IsContractorExistByPosition(int contractorPosition) =>
            Check("dbo.essp_WS_FKContractors_IsExistByPosition", new SqlParameter("@Position", SqlDbType.Int) { Value = contractorPosition });

        public int IsContractorExistByCode(string code) =>
            Check("dbo.essp_WS_FKContractors_IsExistByCode", new SqlParameter("@Code", SqlDbType.NVarChar) { Value = code });

        public int IsContractorExistByNip(string nip) =>
            Check("dbo.essp_WS_FKContractors_IsExistByNip", new SqlParameter("@Nip", SqlDbType.NVarChar) { Value = nip });

        public int IsBankAccountExistByPosition(int bankAccountId, int contractorPosition) =>
            Check("dbo.essp_WS_FKBankAccounts_IsExistByPosition",
                new SqlParameter("@BankAccountId", SqlDbType.Int) { Value = bankAccountId },
                new SqlParameter("@Position", SqlDbType.Int) { Value = contractorPosition });

        public int IsActiveCountryExistInEU(string countryCode) =>
            Check("dbo.essp_WS_FKCountries_IsActiveInEU", new SqlParameter("@Code", SqlDbType.NVarChar) { Value = countryCode });

        private int Check(string procedureName, params SqlParameter[] parameters)
        {
            return _sqlHelper.ExecuteSPInt(procedureName, new List<SqlParameter>(parameters));
        }
    }
}
