/*
 * Tests the attachment and link endpoints that hang files and URLs on an FK document. Each test
 * inserts a document information row through Document, calls the AddNew and Update routes across
 * versions, and reads the stored rows straight from the database through Row. An Update after
 * AddNew must leave a single row with the last content sent. That row's CRC must match the hex MD5
 * from Md5, and its user and client name must come from the host settings. Error cases check the
 * status and message, then check that no row was written for the document's guid.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Npgsql;
using PrilaDex.WebAPI.Host;
using Xunit;

namespace FKDocuments.Tests
{
    public class DocumentRdfTests
    {
        /// <summary>
        /// Values for the Source column. A Buffer document takes attachments and links, while an
        /// Import one is refused with 400.
        /// </summary>
        private const int Buffer = 0, Import = 3;

        /// <summary>
        /// Expected in every stored row; parsed to int below because the stored UserId is compared
        /// as a number.
        /// </summary>
        private static readonly string UserId = HostSetup.Setting("FKDOCS_USER_ID", "1");
        private static readonly string ClientName = HostSetup.Setting("FKDOCS_CLIENT_NAME", "PrilaDex");

        [Fact]
        public void AttachmentAddedThenUpdatedIsHeldAsLastSent()
        {
            var (id, year, uid) = Document(Buffer);
            var first = Encoding.UTF8.GetBytes("pierwsza treść");
            var last = Encoding.UTF8.GetBytes("druga treść");

            // Added through 2025.1 and updated through 2026.2, so both versions must act on the
            // same stored row.
            var added = Api.Send("POST", $"api/v2025.1/FKDocumentAttachments/AddNew/{id}/{year}",
                new { FileName = "faktura.pdf", Description = "Skan", Content = Convert.ToBase64String(first) });
            var updated = Api.Send("PUT", $"api/v2026.2/FKDocumentAttachments/Update/{id}/{year}",
                new { FileName = "faktura.pdf", Description = "Skan poprawiony", Content = Convert.ToBase64String(last) });

            Assert.Equal(204, (int)added.StatusCode);
            Assert.Equal(204, (int)updated.StatusCode);
            // The row for the document copies the name, type code, number and character from the
            // information row that Document inserted.
            Assert.Equal(new object[] { id, "FVS 1/2025", "FVS", "1/2025", "3", int.Parse(UserId), ClientName },
                Row("SELECT DocumentId, FkDocumentName, FkDocumentTypeCode, FkDocumentNumber, FkDocumentCharacter, UserId, ClientName FROM dbo.WS_FKRdfDocuments WHERE FkDocumentGuid = @p0", uid));
            // count(*) OVER () adds the number of attachment rows for the document. A value of 1
            // shows the Update replaced the added attachment rather than adding a second one.
            var attachment = Row("SELECT a.FileName, a.Description, a.Content, a.CRC, a.UserId, a.ClientName, count(*) OVER () FROM dbo.WS_FKRdfDocumentAttachments a JOIN dbo.WS_FKRdfDocuments r ON r.Id = a.RdfDocumentId WHERE r.FkDocumentGuid = @p0", uid);
            // CRC holds the uppercase hex MD5 of the last content sent, not of the first.
            Assert.Equal(new object[] { "faktura.pdf", "Skan poprawiony", last, Md5(last), int.Parse(UserId), ClientName, 1L }, attachment);
        }

        [Fact]
        public void LinkAddedThenUpdatedIsHeldAsLastSent()
        {
            var (id, year, uid) = Document(Buffer);
            // A query string and non-ASCII letters check that the URL is stored byte for byte.
            const string url = "https://example.com/faktury/1?rok=2025&miasto=Łódź";

            var added = Api.Send("POST", $"api/v2026.1/FKDocumentLinks/AddNew/{id}/{year}", new { URL = url, Description = "Faktura" });
            var updated = Api.Send("PUT", $"api/v2026.0/FKDocumentLinks/Update/{id}/{year}", new { URL = url, Description = "Faktura w KSeF" });

            Assert.Equal(204, (int)added.StatusCode);
            Assert.Equal(204, (int)updated.StatusCode);
            // Links are stored as the UTF-8 bytes of the URL, with the CRC taken over those bytes.
            var bytes = Encoding.UTF8.GetBytes(url);
            Assert.Equal(new object[] { "Faktura w KSeF", bytes, Md5(bytes), int.Parse(UserId), ClientName, 1L },
                Row("SELECT l.Description, l.Content, l.CRC, l.UserId, l.ClientName, count(*) OVER () FROM dbo.WS_FKRdfDocumentLinks l JOIN dbo.WS_FKRdfDocuments r ON r.Id = l.RdfDocumentId WHERE r.FkDocumentGuid = @p0", uid));
        }

        [Fact]
        public void UpdateOfAnItemTheDocumentLacksAddsItAndAddNewOfOneItHasAnswersTheSqlError()
        {
            var (id, year, uid) = Document(Buffer);
            var content = Convert.ToBase64String(new byte[] { 1, 2, 3 });

            // Neither item exists yet, so these Updates add them.
            Assert.Equal(204, (int)Api.Send("PUT", $"api/v2025.2/FKDocumentAttachments/Update/{id}/{year}", new { FileName = "a.xml", Content = content }).StatusCode);
            Assert.Equal(204, (int)Api.Send("PUT", $"api/v2025.2/FKDocumentLinks/Update/{id}/{year}", new { URL = "https://example.com/a" }).StatusCode);
            var again = Api.Send("POST", $"api/v2025.2/FKDocumentAttachments/AddNew/{id}/{year}", new { FileName = "a.xml", Description = "inny", Content = content });
            var linkAgain = Api.Send("POST", $"api/v2025.2/FKDocumentLinks/AddNew/{id}/{year}", new { URL = "https://example.com/a", Description = "inny" });

            // The AddNew calls for a file name and URL already present fail in the database and
            // come back as 400 with the SQL error prefix.
            Assert.Equal(400, (int)again.StatusCode);
            Assert.StartsWith("Błąd wykonania procedury SQL: ", (string)again.Json()["Message"]);
            Assert.Equal(400, (int)linkAgain.StatusCode);
            Assert.StartsWith("Błąd wykonania procedury SQL: ", (string)linkAgain.Json()["Message"]);
            // The inner joins need both an attachment and a link, or Row finds no row. A null
            // max(Description) shows the refused AddNew did not change the attachment stored by
            // the Update.
            Assert.Equal(new object[] { 1L, 1L, 1L, DBNull.Value },
                Row("SELECT count(DISTINCT r.Id), count(DISTINCT a.Id), count(DISTINCT l.Id), max(a.Description) FROM dbo.WS_FKRdfDocuments r JOIN dbo.WS_FKRdfDocumentAttachments a ON a.RdfDocumentId = r.Id JOIN dbo.WS_FKRdfDocumentLinks l ON l.RdfDocumentId = r.Id WHERE r.FkDocumentGuid = @p0", uid));
        }

        [Fact]
        public void AttachmentOfAnUnknownOrUnbufferedDocumentOrWithBadContentAnswersItsErrorAndLeavesNothing()
        {
            var (id, year, uid) = Document(Buffer);
            var (imported, importedYear, importedUid) = Document(Import);
            var unknownId = Api.NewId();
            var good = new { FileName = "a.pdf", Content = Convert.ToBase64String(new byte[] { 1 }) };

            var unknown = Api.Send("POST", $"api/v2025.1/FKDocumentAttachments/AddNew/{unknownId}/{year}", good);
            // The imported document has a year of its own, so only its Source sets it apart from
            // the buffered one.
            var notBuffered = Api.Send("POST", $"api/v2026.1/FKDocumentAttachments/AddNew/{imported}/{importedYear}", good);
            var badContent = Api.Send("POST", $"api/v2026.2/FKDocumentAttachments/AddNew/{id}/{year}", new { FileName = "a.pdf", Content = "to nie base64" });
            // Without FileName the error comes from the database procedure rather than from a
            // check of its own.
            var noFileName = Api.Send("PUT", $"api/v2025.1/FKDocumentAttachments/Update/{id}/{year}", new { Content = good.Content });

            Assert.Equal(404, (int)unknown.StatusCode);
            Assert.Equal($"Nie odnaleziono dokumentu o identyfikatorze [{unknownId}] w roku [{year}].", (string)unknown.Json()["Message"]);
            Assert.Equal(400, (int)notBuffered.StatusCode);
            Assert.Equal("Dokument FVS 1/2025 nie pochodzi z Bufora. Operacja niemożliwa do wykonania.", (string)notBuffered.Json()["Message"]);
            Assert.Equal(400, (int)badContent.StatusCode);
            Assert.StartsWith("Przesłana treść załącznika nie jest prawidłowym formatem Base-64.", (string)badContent.Json()["Message"]);
            Assert.Equal(400, (int)noFileName.StatusCode);
            Assert.StartsWith("Błąd wykonania procedury SQL: ", (string)noFileName.Json()["Message"]);
            // Even the buffered document gained no row from the failed calls.
            Assert.Equal(0, Api.Scalar("SELECT count(*) FROM dbo.WS_FKRdfDocuments WHERE FkDocumentGuid IN (@p0, @p1)", uid, importedUid));
        }

        [Fact]
        public void LinkWithAnInvalidUrlOrOfAnUnknownOrUnbufferedDocumentAnswersItsErrorAndLeavesNothing()
        {
            var (id, year, uid) = Document(Buffer);
            var (imported, importedYear, _) = Document(Import);

            // A URL without a scheme is refused, with the URL quoted in the message.
            var invalid = Api.Send("PUT", $"api/v2026.2/FKDocumentLinks/Update/{id}/{year}", new { URL = "example.com/faktura", Description = "x" });
            // Another year from Api.NewYear, in which this id has no information row, so the route
            // answers 404.
            var unknown = Api.Send("PUT", $"api/v2026.2/FKDocumentLinks/Update/{id}/{Api.NewYear()}", new { URL = "https://example.com" });
            var notBuffered = Api.Send("POST", $"api/v2025.1/FKDocumentLinks/AddNew/{imported}/{importedYear}", new { URL = "https://example.com" });

            Assert.Equal(400, (int)invalid.StatusCode);
            Assert.Equal("Link example.com/faktura nie jest prawidłowym formatem URL.", (string)invalid.Json()["Message"]);
            Assert.Equal(404, (int)unknown.StatusCode);
            Assert.Equal(400, (int)notBuffered.StatusCode);
            Assert.Contains("nie pochodzi z Bufora", (string)notBuffered.Json()["Message"]);
            Assert.Equal(0, Api.Scalar("SELECT count(*) FROM dbo.WS_FKRdfDocuments WHERE FkDocumentGuid = @p0", uid));
        }

        /// <summary>An FK document's information row in a year of its own, from the given source.</summary>
        private static (int Id, int Year, Guid Uid) Document(int source)
        {
            var (id, year, uid) = (Api.NewId(), Api.NewYear(), Guid.NewGuid());
            // The name and number fill the messages the error tests expect, such as FVS 1/2025 in
            // the text saying the document is not from the buffer.
            Api.Sql("INSERT INTO dbo.WS_FKDocumentInformation (Id, YearId, UID, Name, Number, TypeCode, \"Character\", Source) VALUES (@p0, @p1, @p2, 'FVS 1/2025', '1/2025', 'FVS', '3', @p3)",
                id, year, uid, source);
            return (id, year, uid);
        }

        /// <summary>
        /// Opens its own connection per call and binds args by position as p0, p1 and so on. It
        /// asserts that a row came back and returns the first row's values, with nulls as DBNull.
        /// </summary>
        private static object[] Row(string sql, params object[] args)
        {
            using (var connection = new NpgsqlConnection(HostSetup.ConnectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                for (var i = 0; i < args.Length; i++)
                {
                    command.Parameters.AddWithValue("p" + i, args[i]);
                }
                using (var reader = command.ExecuteReader())
                {
                    Assert.True(reader.Read(), "no row");
                    return Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue).ToArray();
                }
            }
        }

        /// <summary>
        /// Uppercase hex with two digits per byte, so byte 10 becomes 0A, the form in which the CRC
        /// columns are compared.
        /// </summary>
        private static string Md5(byte[] bytes)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(bytes).Select(b => b.ToString("X2")));
            }
        }
    }
}
