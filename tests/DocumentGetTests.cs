/*
 * Writes documents into the FK engine through ItgConnectionPool and reads them back through the
 * FKDocuments Get routes of several API versions. EngineDocument fills one document with a record
 * and that record's nested parts, two VAT register rows with currency rates, a settlement, a
 * transaction and a feature. It answers the id the engine assigns. The tests then add rows to
 * dbo.WS_FKDocuments and dbo.WS_FKDocumentRelations to check relations, missing documents and the
 * duplicate-number warning.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using PrilaDex.WebAPI.ITGConnection.Objects;
using Xunit;

namespace FKDocuments.Tests
{
    public class DocumentGetTests
    {
        /// <summary>Writes a document into the FK engine stand-in's buffer of the year; answers its id.</summary>
        private static int EngineDocument(int year, string number)
        {
            // The id is captured inside the action and read after PerformAction returns.
            object id = null;
            new ItgConnectionPool().PerformAction(s =>
            {
                var d = s.CreateAndOpenDokument(year + ":BUFOR");
                // Get maps these fields as follows: skrot to TypeCode, numer to NumberInSeries,
                // tresc to Content, datadok to DocumentDate, kontrahent to ContractorPosition,
                // wkwota to Value, kwota to ValuePLN, waluta, kurs and tabela to the currency
                // fields, and guidEarch to eArchiveId. znacznik goes in as the string "5" and
                // comes back as Marker 5.
                d["nazwa"] = number;
                d["skrot"] = "FVS";
                d["numer"] = 7;
                d["tresc"] = "Sprzedaż towaru";
                d["datadok"] = new DateTime(2025, 3, 4);
                d["kontrahent"] = 12;
                d["wkwota"] = 123.45m;
                d["kwota"] = 500.10m;
                d["waluta"] = "EUR";
                d["kurs"] = 4.0511m;
                d["tabela"] = 33;
                d["znacznik"] = "5";
                d["guidEarch"] = "0f8fad5b-d9cb-469f-a165-70867728950e";
                d["JPK_V7"] = "MPP, TP";

                // Each collection gets Insert before its fields are set. synt 201 with poz1 3
                // comes back as Account "201-3", Synthetic 201 and Analytic1 3.
                var z = d.Zapis;
                z.Insert();
                z["pozycja"] = 1;
                z["synt"] = 201;
                z["poz1"] = 3;
                z["strona"] = 1;
                z["nrrozbkp"] = 1;
                z["zapisvat"] = true;
                z["opis"] = "Należność";
                z["kwota"] = 500.10m;
                // The dimension, feature, transaction and settlement here hang off the record; the
                // test expects Features [4], one settlement of FVS/1 for 100, and one transaction
                // on 201 due on termin.
                var wymiar = z.Wymiar;
                wymiar.Insert();
                wymiar["nazwa"] = "MPK";
                var zc = z.Cecha;
                zc.Insert();
                zc["typ"] = 4;
                var zt = z.Transakcja;
                zt.Insert();
                zt["synt"] = 201;
                zt["kwota"] = 500.10m;
                zt["termin"] = new DateTime(2025, 4, 4);
                var zr = z.Rozliczenie;
                zr.Insert();
                zr["dokRozliczany"] = "FVS/1";
                zr["kwota"] = 100m;

                // The first row, with def 2, ue and stawka -1, comes back as rate "ZW"; the second
                // Insert starts a row at 23. The position's VAT rate and CIT/PIT rate come back as
                // CurrencyVAT and CurrencyCIT_PIT.
                var r = d.RejestrVAT;
                r.Insert();
                r["def"] = 2;
                r["stawka"] = -1m;
                r["netto"] = 406.59m;
                r["ue"] = true;
                r["JPK_V7"] = "GTU_01";
                r.Insert();
                r["stawka"] = 23m;
                var p = r.PozycjaVAT;
                p.MoveKursVAT();
                p["Nazwa"] = "EUR";
                p["Wartosc"] = 4.05m;
                p["ExtId"] = 33;
                p.MoveKursCITPIT();
                p["Nazwa"] = "USD";
                p["Data"] = new DateTime(2025, 3, 3);

                // These are document-level parts: synt 202 with poz2 9 comes back as Account
                // "202-9", rachBenef "8" as BankAccountId 8, and typ 11 as Features [11].
                var st = d.Rozliczenie;
                st.Insert();
                st["synt"] = 202;
                st["poz2"] = 9;
                st["walutaObca"] = "USD";
                st["kursWO"] = 3.9m;
                var t = d.Transakcja;
                t.Insert();
                t["synt"] = 201;
                t["zaliczka"] = true;
                t["rachBenef"] = "8";
                var c = d.Cecha;
                c.Insert();
                c["typ"] = 11;
                d.Insert();
                id = d["id"];
            });
            return (int)id;
        }

        private static JToken Get(string url)
        {
            var response = Api.Send("GET", url);
            Assert.Equal(200, (int)response.StatusCode);
            return response.Json();
        }

        /// <summary>
        /// The related document exists only as a dbo.WS_FKDocuments row, linked by a positional
        /// insert into the relations table. The query form at 2025.1 is the reference, and every
        /// path form must answer deep-equal JSON. The number is new, so FKMessages stays empty.
        /// </summary>
        [Fact]
        public void DocumentComesBackWithItsPartsAndRelationsAtEveryRouteForm()
        {
            var year = Api.NewYear();
            var id = EngineDocument(year, "FVS/" + Api.NewId());
            var related = Api.NewId();
            Api.Sql("INSERT INTO dbo.WS_FKDocuments (Oid, YearOid, Source, DocumentNumber, DocumentDate) VALUES (@p0, @p1, 0, 'KP/3', '2025-03-05')", related, year);
            Api.Sql("INSERT INTO dbo.WS_FKDocumentRelations VALUES (@p0, @p1, @p2, @p1)", id, year, related);

            var document = Get($"api/v2025.1/FKDocuments?id={id}&yearId={year}");
            foreach (var url in new[] { $"api/v2025.2/FKDocuments/{id}/{year}", $"api/v2026.1/FKDocuments/{id}/{year}", $"api/v2026.2/FKDocuments/{id}/{year}" })
            {
                Assert.True(JToken.DeepEquals(document, Get(url)), url);
            }

            Assert.Equal((id, year, "FVS", 7, "Sprzedaż towaru", 12), ((int)document["Id"], (int)document["YearId"], (string)document["TypeCode"],
                (int)document["NumberInSeries"], (string)document["Content"], (int)document["ContractorPosition"]));
            Assert.Equal((new DateTime(2025, 3, 4), 123.45m, 500.10m, "EUR", 4.0511m, 33, 5), ((DateTime)document["DocumentDate"], (decimal)document["Value"],
                (decimal)document["ValuePLN"], (string)document["Currency"], (decimal)document["CurrencyRate"], (int)document["CurrencyRateTableId"], (int)document["Marker"]));
            Assert.Equal("0f8fad5b-d9cb-469f-a165-70867728950e", (string)document["eArchiveId"]);

            var record = document["Records"].Single();
            Assert.Equal(("201-3", 201, 3, 1, 4, true, "Należność", 500.10m), ((string)record["Account"], (int)record["Account_Full"]["Synthetic"],
                (int)record["Account_Full"]["Analytic1"], (int)record["Side"], (int)record["SplitOpposingAccountType"], (bool)record["RecordVat"],
                (string)record["Description"], (decimal)record["ValuePLN"]));
            Assert.Equal(new[] { 4 }, record["Features"].Select(x => (int)x));
            Assert.Equal(("FVS/1", 100m), ((string)record["Settlements"].Single()["SettledDocument"], (decimal)record["Settlements"].Single()["ValuePLN"]));
            Assert.Equal(("201", new DateTime(2025, 4, 4)), ((string)record["Transactions"].Single()["Account"], (DateTime)record["Transactions"].Single()["MaturityDate"]));

            var registers = document["VatRegisters"];
            Assert.Equal(new[] { "ZW", "23" }, registers.Select(x => (string)x["VatRate"]));
            Assert.Equal((2, true, 406.59m), ((int)registers[0]["DefinitionId"], (bool)registers[0]["UE"], (decimal)registers[0]["NetValuePLN"]));
            Assert.Equal(("EUR", 4.05m, 33), ((string)document["CurrencyVAT"]["Currency"], (decimal)document["CurrencyVAT"]["CurrencyRate"], (int)document["CurrencyVAT"]["CurrencyRateTableId"]));
            Assert.Equal(("USD", new DateTime(2025, 3, 3)), ((string)document["CurrencyCIT_PIT"]["Currency"], (DateTime)document["CurrencyCIT_PIT"]["CurrencyRateTableDate"]));

            var settlement = document["Settlements"].Single();
            Assert.Equal(("202-9", "USD", 3.9m), ((string)settlement["Account"], (string)settlement["CurrencyForeign"], (decimal)settlement["CurrencyRateForeign"]));
            var transaction = document["Transactions"].Single();
            Assert.Equal((true, 8), ((bool)transaction["Advance"], (int)transaction["BankAccountId"]));
            Assert.Equal(new[] { 11 }, document["Features"].Select(x => (int)x));

            var relation = document["Relations"].Single();
            Assert.Equal((related, year, "KP/3", new DateTime(2025, 3, 5)), ((int)relation["DocumentId"], (int)relation["YearId"], (string)relation["DocumentNumber"], (DateTime)relation["DocumentDate"]));
            Assert.Empty(document["FKMessages"]);
        }

        /// <summary>
        /// An unknown year (32767) and a known year without the document give the same statuses:
        /// the query form answers 404, while the path form answers 400 at 2025.1 and 404 at 2026.1
        /// and 2026.2.
        /// </summary>
        [Fact]
        public void UnknownYearOrDocumentAnswerNotFoundAndBadRequestAtGetV2()
        {
            var year = Api.NewYear();
            var noYear = 32767;
            var noDocument = Api.NewId();
            foreach (var y in new[] { noYear, year })
            {
                Assert.Equal(404, (int)Api.Send("GET", $"api/v2025.1/FKDocuments?id={noDocument}&yearId={y}").StatusCode);
                Assert.Equal(404, (int)Api.Send("GET", $"api/v2026.0/FKDocuments?id={noDocument}&yearId={y}").StatusCode);
                Assert.Equal(400, (int)Api.Send("GET", $"api/v2025.1/FKDocuments/{noDocument}/{y}").StatusCode);
                Assert.Equal(404, (int)Api.Send("GET", $"api/v2026.1/FKDocuments/{noDocument}/{y}").StatusCode);
                Assert.Equal(404, (int)Api.Send("GET", $"api/v2026.2/FKDocuments/{noDocument}/{y}").StatusCode);
            }
        }

        /// <summary>
        /// Both engine documents share one number, but the warning follows dbo.WS_FKDocuments: with
        /// one row FKMessages is empty, and the second row adds one Type 1 message.
        /// </summary>
        [Fact]
        public void DuplicateNumberWarningStaysOnlyWhenTheDatabaseCountsTwoDocumentsWithThatNumber()
        {
            var year = Api.NewYear();
            var number = "FVS/" + Api.NewId();
            var first = EngineDocument(year, number);
            var second = EngineDocument(year, number);
            var url = $"api/v2025.1/FKDocuments?id={first}&yearId={year}";

            Api.Sql("INSERT INTO dbo.WS_FKDocuments (Oid, YearOid, Source, DocumentNumber) VALUES (@p0, @p1, 0, @p2)", first, year, number);
            Assert.Empty(Get(url)["FKMessages"]);

            Api.Sql("INSERT INTO dbo.WS_FKDocuments (Oid, YearOid, Source, DocumentNumber) VALUES (@p0, @p1, 0, @p2)", second, year, number);
            var message = Get(url)["FKMessages"].Single();
            Assert.Equal(1, (int)message["Type"]);
            Assert.Contains("Znaleziony duplikat", (string)message["Message"]);
        }
    }
}
