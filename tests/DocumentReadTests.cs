/*
 * Tests the 2025.1 FKDocuments read routes: lists by source, year, dates and contractor, paging,
 * features, markers and transactions, plus the statuses of bad reads. Documents seeds a contractor
 * and four documents into a year. The tests then query that year by route or filter and compare
 * the returned ids. The seeded rows and expected ids tie source 0 to Buffer, 1 to AccountingBooks
 * and 2 to Schemes.
 */
using System.Linq;
using Xunit;

namespace FKDocuments.Tests
{
    public class DocumentReadTests
    {
        private const string Url = "api/v2025.1/FKDocuments";

        private static int[] Ids(Newtonsoft.Json.Linq.JToken list) => list.Select(d => (int)d["Id"]).ToArray();

        /// <summary>
        /// Inserts a contractor whose Nip equals its code, K plus the id, and four documents. Ids 1
        /// and 3 come from source 0, id 2 from source 1 and id 4 from source 2, and only 1 and 2
        /// are tied to the contractor. Returns the year it was given.
        /// </summary>
        private static int Documents(int year, int contractor)
        {
            Api.Sql("INSERT INTO dbo.WS_FKContractors (Position, Code, Name, Nip) VALUES (@p0, @p1, 'Kontrahent', @p1)", contractor, "K" + contractor);
            Api.Sql(@"INSERT INTO dbo.WS_FKDocuments (Oid, YearOid, Source, DocumentNumber, TypeCode, DocumentDate, ContractorPosition, ValuePLN) VALUES
                (1, @p0, 0, 'FVS 1', 'FVS', '2025-02-01', @p1, 100), (2, @p0, 1, 'FVS 2', 'FVS', '2025-03-01', @p1, 50),
                (3, @p0, 0, 'FVS 3', 'FVS', '2025-06-01', NULL, 10), (4, @p0, 2, 'FVS 4', 'FVS', '2025-06-01', NULL, 10)", year, contractor);
            return year;
        }

        [Fact]
        public void ListsAnswerTheDocumentsOfTheSourceYearDatesAndContractor()
        {
            var contractor = Api.NewId();
            var year = Documents(Api.NewYear(), contractor);

            // Buffer keeps the source 0 rows, ids 1 and 3. The range 1 January to 1 March keeps
            // document 1, dated 1 February, and drops document 3, dated 1 June.
            Assert.Equal(new[] { 1, 3 }, Ids(Api.Send("GET", $"{Url}/Buffer/{year}").Json()));
            Assert.Equal(new[] { 1 }, Ids(Api.Send("GET", $"{Url}/Buffer?yearId={year}&dateFrom=2025-01-01&dateTo=2025-03-01").Json()));
            Assert.Equal(new[] { 2 }, Ids(Api.Send("GET", $"{Url}/AccountingBooks/{year}/{contractor}").Json()));
            Assert.Equal(new[] { 4 }, Ids(Api.Send("GET", $"{Url}/Schemes/{year}").Json()));
            // The unfiltered list spans every year, so only this year's four rows are counted.
            Assert.Equal(4, Api.Send("GET", Url).Json().Count(d => (int)d["YearId"] == year));
        }

        [Fact]
        public void PageAnswersThePageWithLinksToTheNextAndPreviousPages()
        {
            var year = Documents(Api.NewYear(), Api.NewId());

            var page = Api.Send("GET", $"{Url}/Page?page=1&size=3&orderBy=1").Json();
            var second = Api.Send("GET", $"{Url}/Page?page=2&size=3&orderBy=1").Json();

            // TotalItems counts the whole table, not just this test's rows.
            Assert.Equal(Api.Scalar("SELECT count(*) FROM dbo.WS_FKDocuments"), (int)page["TotalItems"]);
            Assert.Equal(new[] { year }, page["Data"].Select(d => (int)d["YearId"]).Distinct());
            // The test expects orderBy=1 to put this year's rows first as ids 4, 3, 2, with
            // document 1 opening the second page.
            Assert.Equal(new[] { 4, 3, 2 }, Ids(page["Data"]));
            // The first page has no previous link. Its next link repeats size and orderBy with
            // page 2.
            Assert.Null((string)page["PreviousPage"]);
            Assert.EndsWith($"{Url}/Page?page=2&size=3&orderBy=1", (string)page["NextPage"]);
            Assert.Equal(1, (int)second["Data"][0]["Id"]);
            Assert.EndsWith($"{Url}/Page?page=1&size=3&orderBy=1", (string)second["PreviousPage"]);
        }

        [Fact]
        public void FeaturesAnswerTheDocumentOrTheRecordFeaturesOfTheYear()
        {
            var year = Api.NewYear();
            // Kind 0 rows are document features and Kind 1 rows are record features, which the two
            // routes answer separately.
            Api.Sql("INSERT INTO dbo.WS_FKFeatures (Oid, YearOid, Kind, Name) VALUES (1, @p0, 0, 'Projekt'), (2, @p0, 1, 'Dział')", year);

            var documentFeatures = Api.Send("GET", $"{Url}/DocumentFeatures/{year}").Json();
            var recordFeatures = Api.Send("GET", $"{Url}/DocumentRecordFeatures/{year}").Json();

            Assert.Equal("Projekt", (string)documentFeatures.Single()["Name"]);
            Assert.Equal("Dział", (string)recordFeatures.Single()["Name"]);
            Assert.Contains(Api.Send("GET", $"{Url}/DocumentFeatures").Json(), f => (int)f["YearId"] == year);
        }

        [Fact]
        public void MarkersAnswerTheDocumentAndTheTransactionMarkers()
        {
            var id = Api.NewId();
            // Both markers share one Oid; Kind 0 goes to Markers and Kind 1 to TransactionMarkers.
            Api.Sql("INSERT INTO dbo.WS_FKMarkers (Oid, Kind, Name) VALUES (@p0, 0, 'Dokumentu'), (@p0, 1, 'Transakcji')", id);

            Assert.Equal("Dokumentu", (string)Api.Send("GET", $"{Url}/Markers").Json().Single(m => (int)m["Id"] == id)["Name"]);
            Assert.Equal("Transakcji", (string)Api.Send("GET", $"{Url}/TransactionMarkers").Json().Single(m => (int)m["Id"] == id)["Name"]);
        }

        [Fact]
        public void TransactionsAnswerTheDocumentsTransactionsAsFiltered()
        {
            var contractor = Api.NewId();
            var year = Documents(Api.NewYear(), contractor);
            // FVS 1 has two settlements: 60, fully settled, and 40, with 40 left. FVS 3 has one
            // settlement dated 1 July and no contractor.
            Api.Sql(@"INSERT INTO dbo.WS_FKTransactions (Id, YearId, DocumentNumber, ContractorId, SettlementId, SettlementDate, SettlementValuePln, SettlementLeftValueValuePln) VALUES
                (1, @p0, 'FVS 1', @p1, 1, '2025-02-15', 60, 0), (1, @p0, 'FVS 1', @p1, 2, '2025-03-15', 40, 40), (3, @p0, 'FVS 3', NULL, 3, '2025-07-01', 10, 10)", year, contractor);

            var all = Api.Send("GET", $"{Url}/Transactions", new { YearId = year, ContractorCode = "K" + contractor }).Json();
            var open = Api.Send("GET", $"{Url}/Transactions", new { YearId = year, TransactionVisibility = 1, MaturityDate = "2025-06-30" }).Json();

            Assert.Equal("FVS 1", (string)all.Single()["Code"]);
            // ValuePln is the document's 100. SettledValuePln, 60, is each value minus what is
            // left: (60 - 0) + (40 - 40).
            Assert.Equal(100m, (decimal)all.Single()["ValuePln"]);
            Assert.Equal(60m, (decimal)all.Single()["SettledValuePln"]);
            // Visibility 1 with a maturity date of 30 June keeps only the open settlement of FVS
            // 1; the settlement of FVS 3 falls after that date.
            Assert.Equal(40m, (decimal)open.Single()["Transactions"].Single()["ValuePln"]);
        }

        [Fact]
        public void ReadErrorsAnswerTheirStatuses()
        {
            var year = Api.NewYear();

            // An unknown year, contractor or NIP answers 404. A date range that ends before it
            // starts, page 0, size 0 and orderBy 7 each answer 400.
            Assert.Equal(404, (int)Api.Send("GET", $"{Url}/Buffer/32767").StatusCode);
            Assert.Equal(404, (int)Api.Send("GET", $"{Url}/Buffer/{year}/{Api.NewId()}").StatusCode);
            Assert.Equal(404, (int)Api.Send("GET", $"{Url}/Transactions", new { YearId = year, ContractorNip = "none" }).StatusCode);
            Assert.Equal(404, (int)Api.Send("GET", $"{Url}/Transactions", new { YearId = 32767 }).StatusCode);
            Assert.Equal(400, (int)Api.Send("GET", $"{Url}/Buffer/{year}/2025-05-01/2025-01-01").StatusCode);
            Assert.Equal(400, (int)Api.Send("GET", $"{Url}/Page?page=0&size=2&orderBy=0").StatusCode);
            Assert.Equal(400, (int)Api.Send("GET", $"{Url}/Page?page=1&size=0&orderBy=0").StatusCode);
            Assert.Equal(400, (int)Api.Send("GET", $"{Url}/Page?page=1&size=2&orderBy=7").StatusCode);
        }
    }
}
