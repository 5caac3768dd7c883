using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using PrilaDex.WebAPI.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FKDocuments.Tests
{
    /// <summary>The module as the host joins it (HostSetup.Configure), called over in-memory HTTP; rows go straight to PostgreSQL.</summary>
    public static class Api
    {
        /// <summary>
        /// One in-memory server serves every test; DisableTestParallelization for the assembly
        /// makes tests run one at a time against it and the shared database.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient(new HttpServer(HostSetup.Configure()))
        {
            BaseAddress = new Uri("http://127.0.0.1/")
        };

        /// <summary>
        /// Starts from the highest year id already stored, so ids from earlier runs, whose year
        /// rows stay behind, are never handed out again.
        /// </summary>
        private static int _lastId = Scalar("SELECT coalesce(max(Id), 0) FROM dbo.WS_FKYears");

        public static HttpResponseMessage Send(string method, string url, object body = null)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            return Client.SendAsync(request).Result;
        }

        public static JToken Json(this HttpResponseMessage response) => JToken.Parse(response.Content.ReadAsStringAsync().Result);

        /// <summary>A new year id, stored in the years table; every test works in years of its own.</summary>
        public static int NewYear()
        {
            // Interlocked keeps ids distinct even when two callers ask at once.
            var id = Interlocked.Increment(ref _lastId);
            Sql("INSERT INTO dbo.WS_FKYears (Id, Name, DateFrom, DateTo) VALUES (@p0, @p1, '2025-01-01', '2025-12-31')", id, "Rok " + id);
            return id;
        }

        /// <summary>An id no test has used, for rows keyed by id (a year row keeps it taken for later runs; 32767 stays unknown).</summary>
        public static int NewId() => NewYear();

        public static void Sql(string sql, params object[] args)
        {
            using (var command = Command(sql, args))
            {
                command.ExecuteNonQuery();
                // Command opens a connection of its own for each call, and disposing the command
                // does not close it, so the connection is disposed here.
                command.Connection.Dispose();
            }
        }

        public static int Scalar(string sql, params object[] args)
        {
            using (var command = Command(sql, args))
            {
                var result = Convert.ToInt32(command.ExecuteScalar());
                command.Connection.Dispose();
                return result;
            }
        }

        private static NpgsqlCommand Command(string sql, object[] args)
        {
            var connection = new NpgsqlConnection(HostSetup.ConnectionString);
            connection.Open();
            var command = new NpgsqlCommand(sql, connection);
            for (var i = 0; i < args.Length; i++)
            {
                // Arguments bind by position as @p0, @p1, and so on; null becomes DBNull so it
                // reaches the database as SQL NULL.
                command.Parameters.AddWithValue("p" + i, args[i] ?? DBNull.Value);
            }
            return command;
        }
    }
}
