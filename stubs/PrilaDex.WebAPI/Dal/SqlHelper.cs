// Stand-in for the PrilaDex WebAPI server's SQL Server helper (PrilaDex.WebAPI.DAL): runs the module's stored
// procedures as PostgreSQL functions of the same name, and its command text as it is, through Npgsql.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Npgsql;
using NpgsqlTypes;
using PrilaDex.WebAPI.DAL.Interfaces;

namespace PrilaDex.WebAPI.DAL.Interfaces
{
    /// <summary>Połączenie i transakcja bieżącego żądania.</summary>
    public interface IConnectionContainer
    {
        DbConnection Connection { get; }
        DbTransaction Transaction { get; set; }
    }

    public interface ISQLHelper
    {
        int ExecuteSPInt(string procedureName, List<SqlParameter> parameters);
        void ExecuteSP(string procedureName, List<SqlParameter> parameters);
        DataSet GetDataSet(string procedureName, string tableName, List<SqlParameter> parameters);
        DataSet GetDataSetCommand(string commandText, string tableName, List<SqlParameter> parameters);
        object ExecuteCommand(string commandText, List<SqlParameter> parameters);
        string ExecuteCommandString(string commandText, List<SqlParameter> parameters);
    }
}

namespace PrilaDex.WebAPI.DAL
{
    public static class ConnectionExtensions
    {
        /// <summary>Transakcja nazwana jak w SQL Server; PostgreSQL nazwy nie potrzebuje.</summary>
        public static DbTransaction BeginTransaction(this DbConnection connection, IsolationLevel isolationLevel, string transactionName)
        {
            return connection.BeginTransaction(isolationLevel);
        }
    }

    /// <summary>Jedno połączenie na żądanie (kontener podrzędny Unity), otwierane przy pierwszym użyciu.</summary>
    public class ConnectionContainer : IConnectionContainer, IDisposable
    {
        private readonly string _connectionString;
        private NpgsqlConnection _connection;

        public ConnectionContainer(string connectionString)
        {
            _connectionString = connectionString;
        }

        public DbConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    _connection = new NpgsqlConnection(_connectionString);
                    _connection.Open();
                }
                return _connection;
            }
        }

        public DbTransaction Transaction { get; set; }

        public void Dispose()
        {
            _connection?.Dispose();
        }
    }

    public class SQLHelper : ISQLHelper
    {
        private readonly IConnectionContainer _connectionContainer;

        public SQLHelper(IConnectionContainer connectionContainer)
        {
            _connectionContainer = connectionContainer;
        }

        public int ExecuteSPInt(string procedureName, List<SqlParameter> parameters)
        {
            return Run(() => Convert.ToInt32(Procedure(procedureName, parameters).ExecuteScalar()));
        }

        public void ExecuteSP(string procedureName, List<SqlParameter> parameters)
        {
            Run(() => Procedure(procedureName, parameters).ExecuteNonQuery());
        }

        public DataSet GetDataSet(string procedureName, string tableName, List<SqlParameter> parameters)
        {
            return Run(() => Fill(Procedure(procedureName, parameters), tableName));
        }

        public DataSet GetDataSetCommand(string commandText, string tableName, List<SqlParameter> parameters)
        {
            return Run(() => Fill(Command(commandText, parameters), tableName));
        }

        public object ExecuteCommand(string commandText, List<SqlParameter> parameters)
        {
            return Run(() => Command(commandText, parameters).ExecuteScalar());
        }

        public string ExecuteCommandString(string commandText, List<SqlParameter> parameters)
        {
            var result = ExecuteCommand(commandText, parameters);
            return result == null || result is DBNull ? null : Convert.ToString(result);
        }

        /// <summary>Errors the database raises come as SqlException, as from SQL Server (its constructor is not public).</summary>
        private static T Run<T>(Func<T> run)
        {
            try
            {
                return run();
            }
            catch (PostgresException exception)
            {
                var constructor = typeof(SqlException).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null,
                    new[] { typeof(string), typeof(SqlErrorCollection), typeof(Exception), typeof(Guid) }, null);
                // The SqlErrorCollection is created empty and the Guid argument is Guid.Empty, so
                // only the message text and the inner PostgresException carry the error, whereas a
                // SqlException that SqlClient raises from SQL Server has its Errors filled with
                // the server's error number, state and line.
                throw (SqlException)constructor.Invoke(new object[]
                    { exception.MessageText, Activator.CreateInstance(typeof(SqlErrorCollection), true), exception, Guid.Empty });
            }
        }

        private NpgsqlCommand Procedure(string procedureName, List<SqlParameter> parameters)
        {
            // A procedure runs as a PostgreSQL function call with named arguments, not as a SQL
            // Server stored procedure: a parameter @YearId becomes "yearid" => @YearId, giving
            // SELECT * FROM dbo.essp_WS_FKYears_IsExist("yearid" => @YearId), so each function
            // argument must be named like its parameter, in lower case.
            var arguments = (parameters ?? new List<SqlParameter>()).Select(p => $"\"{Name(p).ToLowerInvariant()}\" => @{Name(p)}");
            return Command($"SELECT * FROM {procedureName}({string.Join(", ", arguments)})", parameters);
        }

        private NpgsqlCommand Command(string commandText, List<SqlParameter> parameters)
        {
            var command = new NpgsqlCommand(commandText, (NpgsqlConnection)_connectionContainer.Connection,
                (NpgsqlTransaction)_connectionContainer.Transaction);
            foreach (var parameter in parameters ?? new List<SqlParameter>())
            {
                command.Parameters.Add(ToNpgsql(parameter));
            }
            return command;
        }

        private static string Name(SqlParameter parameter) => parameter.ParameterName.TrimStart('@');

        /// <summary>
        /// Only ParameterName, Value and, for null or Date values, SqlDbType are read. Direction,
        /// Size and Precision are ignored, so an Output parameter gets no value back. Enums are
        /// sent as their Int32 value. For any other value Npgsql picks the type from the value's
        /// CLR type, unlike SqlClient, where the SqlDbType set on the parameter decides the server
        /// type.
        /// </summary>
        private static NpgsqlParameter ToNpgsql(SqlParameter parameter)
        {
            var value = parameter.Value ?? DBNull.Value;
            if (value is Enum)
            {
                value = Convert.ToInt32(value);
            }
            if (value is DBNull || (parameter.SqlDbType == SqlDbType.Date && value is DateTime))
            {
                return new NpgsqlParameter(Name(parameter), TypeOf(parameter.SqlDbType)) { Value = value };
            }
            return new NpgsqlParameter(Name(parameter), value);
        }

        private static NpgsqlDbType TypeOf(SqlDbType type)
        {
            switch (type)
            {
                case SqlDbType.Int: return NpgsqlDbType.Integer;
                case SqlDbType.Bit: return NpgsqlDbType.Boolean;
                case SqlDbType.Date: return NpgsqlDbType.Date;
                case SqlDbType.DateTime: return NpgsqlDbType.Timestamp;
                case SqlDbType.Decimal: return NpgsqlDbType.Numeric;
                case SqlDbType.UniqueIdentifier: return NpgsqlDbType.Uuid;
                case SqlDbType.VarBinary: return NpgsqlDbType.Bytea;
                default: return NpgsqlDbType.Text;
            }
        }

        private static DataSet Fill(NpgsqlCommand command, string tableName)
        {
            var dataSet = new DataSet();
            using (var reader = command.ExecuteReader())
            {
                var table = new DataTable(tableName);
                table.Load(reader);
                dataSet.Tables.Add(table);
            }
            return dataSet;
        }
    }
}
