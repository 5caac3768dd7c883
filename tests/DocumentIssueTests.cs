/*
 * Tests the FKDocumentsIssue endpoints across several API versions. Each test seeds a year and its
 * rows with direct SQL, then sends documents by PATCH, which only validates, and by POST, which
 * creates them. AddAndReadBack holds the shared round trip: it reads the new document back through
 * the 2025.1 FKDocuments GET and then checks the duplicate warning. Records, Invoice and
 * AssertInvoice supply the bodies and expectations that several tests share. Failure cases go
 * through BadRequest, which requires a 400 and returns the ModelState, so tests can check which
 * field keys carry errors and in what order the messages appear.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FKDocuments.Tests
{
    public class DocumentIssueTests
    {
        /// <summary>
        /// Route segment that follows the version in every URL these tests build, as in
        /// api/v2026.0/FKDocumentsIssue/NewSimple.
        /// </summary>
        private const string Issue = "FKDocumentsIssue";

        /// <summary>A year with the types PK (normal), FVZ (purchase), FVS (sale), FVM (margin purchase), ZZ, and a contractor with a bank account.</summary>
        private static (int Year, int Contractor, int BankAccount) Setup()
        {
            var year = Api.NewYear();
            int contractor = Api.NewId(), bankAccount = Api.NewId();
            // Every type code the tests send is defined here for the year except XX, which later
            // tests use to get the unknown-type error.
            Api.Sql("INSERT INTO fk.def_dok (\"dSkrot\", \"dNazwa\", \"rokId\", \"dWzor\") VALUES ('PK', 'Polecenie księgowania', @p0, 1), "
                + "('FVZ', 'Faktura zakupu', @p0, 2), ('FVS', 'Faktura sprzedaży', @p0, 3), ('FVM', 'Faktura VAT marża', @p0, 301), ('ZZ', 'Zakup', @p0, 303)", (short)year);
            Api.Sql("INSERT INTO dbo.WS_FKContractors (Position, Code, Name) VALUES (@p0, @p1, 'Kontrahent')", contractor, "K" + contractor);
            // The bank account belongs to the contractor through its Position; the not-found test
            // pairs it with a different contractor and expects a 404 that names the account.
            Api.Sql("INSERT INTO dbo.WS_FKBankAccounts (Id, Position) VALUES (@p0, @p1)", bankAccount, contractor);
            return (year, contractor, bankAccount);
        }

        /// <summary>
        /// Two records of 123 on opposite sides. The first account carries the contractor as its
        /// analytic part, which reads back as 200-{contractor}.
        /// </summary>
        private static object[] Records(int contractor) => new object[]
        {
            new { No = 1, Account = new { Synthetic = 200, Analytic1 = contractor }, Side = 0, ValuePLN = 123m, Description = "Należność" },
            new { No = 2, Account = new { Synthetic = 700 }, Side = 1, ValuePLN = 123m }
        };

        /// <summary>
        /// PATCH answers no message and stores nothing; POST answers 201 with the document; the 2025.1 GET finds it; a second
        /// PATCH answers the engine's duplicate-number warning naming the POSTed document only, so the first PATCH stored nothing.
        /// </summary>
        private static JToken AddAndReadBack(string version, string route, int year, string number, Func<string, object> body)
        {
            var url = $"api/v{version}/{Issue}/{route}";
            // Sent before the POST, so no document with this number exists yet and the answer must
            // be an empty message list.
            var validated = Api.Send("PATCH", url, body(number));
            Assert.Equal(200, (int)validated.StatusCode);
            Assert.Empty(validated.Json());

            var created = Api.Send("POST", url, body(number));
            Assert.Equal(201, (int)created.StatusCode);
            // The new id is used twice: in the read-back query and in the expected duplicate
            // warning.
            var id = (int)created.Json()["Id"];
            Assert.True(id > 0);
            Assert.Equal(number, (string)created.Json()["DocumentNumber"]);

            // Always read through 2025.1, whatever version wrote the document, so every test
            // compares the same response shape.
            var read = Api.Send("GET", $"api/v2025.1/FKDocuments?id={id}&yearId={year}");
            Assert.Equal(200, (int)read.StatusCode);

            // Exactly one message is allowed, so any further warning about the body fails the
            // test.
            var message = Assert.Single(Api.Send("PATCH", url, body(number)).Json());
            Assert.Equal(1, (int)message["Type"]);
            // Only the end of the message is fixed. For number PK 2025.1 and id 42 it must end
            // with Znaleziony duplikat: PK 2025.1 (id 42).
            Assert.EndsWith($"Znaleziony duplikat: {number} (id {id}).", (string)message["Message"]);
            return read.Json();
        }

        [Fact]
        public void SimpleDocumentIsAddedToTheBufferAndReadBack()
        {
            var (year, contractor, _) = Setup();
            // Both versions write into the same year. The number carries the version, so the first
            // PATCH of the second round does not see the first round's document as a duplicate.
            foreach (var version in new[] { "2025.1", "2026.0" })
            {
                var document = AddAndReadBack(version, "NewSimple", year, "PK " + version, number => new
                {
                    DocumentNumber = number, YearId = year, TypeCode = "PK", Content = "Przeksięgowanie",
                    IssueDate = new DateTime(2025, 3, 10), DocumentDate = new DateTime(2025, 3, 9), Records = Records(contractor)
                });

                Assert.Equal("PK", (string)document["TypeCode"]);
                Assert.Equal("Przeksięgowanie", (string)document["Content"]);
                // DocumentDate (9 March) is sent apart from IssueDate (10 March), so this checks
                // that the read-back holds the document date and not the issue date.
                Assert.Equal(new DateTime(2025, 3, 9), (DateTime)document["DocumentDate"]);
                // Account strings join Synthetic and Analytic1 with a hyphen; a record with only
                // Synthetic reads back as the bare number.
                Assert.Equal(new[] { $"200-{contractor}", "700" }, document["Records"].Select(r => (string)r["Account"]));
                Assert.Equal(new[] { 0, 1 }, document["Records"].Select(r => (int)r["Side"]));
                Assert.All(document["Records"], r => Assert.Equal(123m, (decimal)r["ValuePLN"]));
            }

            // 2026.0 builds its Location header from the DefaultApi route
            var response = Api.Send("POST", $"api/v2026.0/{Issue}/NewSimple",
                new { DocumentNumber = "PK L", YearId = year, TypeCode = "PK", IssueDate = new DateTime(2025, 3, 10), Records = Records(contractor) });
            Assert.Equal($"http://127.0.0.1/api/FKDocuments/{response.Json()["Id"]}?action=Get&yearId={year}", response.Headers.Location.ToString());
        }

        [Fact]
        public void CustomDocumentIsAddedToTheBufferAndReadBack()
        {
            var (year, contractor, bankAccount) = Setup();
            // Custom documents are tried from 2025.2 on, and each round again gets its own number
            // in the shared year.
            foreach (var version in new[] { "2025.2", "2026.0", "2026.1", "2026.2" })
            {
                var document = AddAndReadBack(version, "NewCustom", year, "KP " + version, number => new
                {
                    DocumentNumber = number, YearId = year, TypeCode = "PK", IssueDate = new DateTime(2025, 3, 10), ContractorPosition = contractor,
                    Currency = "EUR", CurrencyRate = 4.3m, Value = 100m, ValuePLN = 430m,
                    Records = new[] { new { No = 1, Account = new { Synthetic = 100 }, Side = 1, ValuePLN = 430m, Value = 100m, Currency = "EUR", KPKWDate = new DateTime(2025, 3, 10), ReportAccount = true } },
                    Transactions = new[] { new { ValuePLN = 430m, BankAccountId = bankAccount, Advance = true } },
                    CurrencyVAT = new { Currency = "EUR", CurrencyRate = 4.31m, CurrencyRateTableDate = new DateTime(2025, 3, 9), CurrencyRateTableId = 12 }
                });

                Assert.Equal(contractor, (int)document["ContractorPosition"]);
                // Rate, value and PLN value agree: 100 EUR at 4.3 gives 430 PLN, which is also the
                // value of the single record and the single transaction.
                Assert.Equal(("EUR", 4.3m, 430m), ((string)document["Currency"], (decimal)document["CurrencyRate"], (decimal)document["ValuePLN"]));
                Assert.Equal((100m, true, new DateTime(2025, 3, 10)), ((decimal)document["Records"][0]["Value"], (bool)document["Records"][0]["ReportAccount"], (DateTime)document["Records"][0]["KPKWDate"]));
                Assert.Equal((bankAccount, true), ((int)document["Transactions"][0]["BankAccountId"], (bool)document["Transactions"][0]["Advance"]));
                // The VAT rate 4.31 differs from the document's 4.3, so reading it back shows the
                // two rates are stored apart.
                Assert.Equal((4.31m, 12), ((decimal)document["CurrencyVAT"]["CurrencyRate"], (int)document["CurrencyVAT"]["CurrencyRateTableId"]));
            }
        }

        /// <summary>
        /// Shared body for both invoice routes; only the number and type code vary. The registers
        /// sum as 100 + 23 = 123 at rate 23 and 10 + 0 = 10 at ZW. The first record's transaction
        /// carries RKP 5 and a maturity date.
        /// </summary>
        private static object Invoice(int year, int contractor, string number, string type) => new
        {
            DocumentNumber = number, YearId = year, TypeCode = type, IssueDate = new DateTime(2025, 3, 10), ContractorPosition = contractor,
            ReceiptDate = new DateTime(2025, 3, 11), PeriodDate = new DateTime(2025, 3, 1), NumberKSeF = "KSEF-" + number,
            Records = new object[]
            {
                new { No = 1, Account = new { Synthetic = 200 }, Side = 0, ValuePLN = 123m, Transactions = new[] { new { ValuePLN = 123m, RKP = 5m, MaturityDate = new DateTime(2025, 4, 10) } } },
                new { No = 2, Account = new { Synthetic = 700 }, Side = 1, ValuePLN = 123m }
            },
            VatRegisters = new[]
            {
                new { DefinitionId = 1, Period = new DateTime(2025, 3, 1), VatRate = "23", NetValuePLN = 100m, VatValuePLN = 23m, GrossValuePLN = 123m },
                new { DefinitionId = 2, Period = new DateTime(2025, 3, 1), VatRate = "ZW", NetValuePLN = 10m, VatValuePLN = 0m, GrossValuePLN = 10m }
            }
        };

        /// <summary>
        /// Checks only the fields both invoice kinds read back alike. RKP and NumberKSeF differ by
        /// route and version, so callers check those.
        /// </summary>
        private static void AssertInvoice(JToken document, int contractor)
        {
            Assert.Equal(contractor, (int)document["ContractorPosition"]);
            Assert.Equal((new DateTime(2025, 3, 11), new DateTime(2025, 3, 1)), ((DateTime)document["ReceiptDate"], (DateTime)document["PeriodDate"]));
            Assert.Equal(new[] { "23", "ZW" }, document["VatRegisters"].Select(r => (string)r["VatRate"]));
            Assert.Equal(new[] { 123m, 10m }, document["VatRegisters"].Select(r => (decimal)r["GrossValuePLN"]));
            Assert.Equal(new DateTime(2025, 4, 10), (DateTime)document["Records"][0]["Transactions"][0]["MaturityDate"]);
        }

        [Fact]
        public void SaleInvoiceIsAddedToTheBufferAndReadBack()
        {
            var (year, contractor, _) = Setup();
            foreach (var version in new[] { "2025.1", "2026.0", "2026.1", "2026.2" })
            {
                var document = AddAndReadBack(version, "NewSaleInvoice", year, "FVS " + version, number => Invoice(year, contractor, number, "FVS"));
                AssertInvoice(document, contractor);
                // A sale invoice reads back RKP 0 although the body sends 5, while the purchase
                // test expects the 5 to be kept.
                Assert.Equal(0m, (decimal)document["Records"][0]["Transactions"][0]["RKP"]);
                // NumberKSeF is kept only from 2026.1 on. 2025.1 and 2026.0 read back an empty
                // string, while 2026.1 reads back KSEF-FVS 2026.1.
                Assert.Equal(version.StartsWith("2026.") && version != "2026.0" ? "KSEF-FVS " + version : "", (string)document["NumberKSeF"]);
            }
        }

        [Fact]
        public void PurchaseInvoiceIsAddedToTheBufferAndReadBack()
        {
            var (year, contractor, _) = Setup();
            foreach (var version in new[] { "2025.2", "2026.0", "2026.1", "2026.2" })
            {
                var document = AddAndReadBack(version, "NewPurchaseInvoice", year, "FVZ " + version, number => Invoice(year, contractor, number, "FVZ"));
                AssertInvoice(document, contractor);
                Assert.Equal(5m, (decimal)document["Records"][0]["Transactions"][0]["RKP"]);
            }
        }

        private static JToken BadRequest(string method, string version, string route, object body)
        {
            var response = Api.Send(method, $"api/v{version}/{Issue}/{route}", body);
            Assert.Equal(400, (int)response.StatusCode);
            // ModelState maps each field key to an array of messages, which callers index by key
            // and by message position.
            return response.Json()["ModelState"];
        }

        [Fact]
        public void MissingOrMalformedBodyAnswersBadRequestWithTheModelState()
        {
            foreach (var version in new[] { "2025.1", "2026.0", "2026.1" })
            {
                // A null body is reported under the parameter key documentIssue. A YearId that
                // does not bind as a number is reported under documentIssue.YearId, unlike the
                // later field checks, which use bare keys such as TypeCode.
                Assert.Contains("Nie przekazano", (string)BadRequest("POST", version, "NewCustom", null)["documentIssue"][0]);
                Assert.Contains("YearId", (string)BadRequest("PATCH", version, "NewPurchaseInvoice", new { YearId = "rok" })["documentIssue.YearId"][0]);
            }
        }

        [Fact]
        public void PredefinedDocumentChecksAnswerBadRequestPerField()
        {
            var (year, contractor, _) = Setup();
            // One body draws errors under five keys. The keys are sorted ordinally so the
            // assertion does not depend on the order the server writes them in.
            var model = BadRequest("PATCH", "2025.1", "NewSaleInvoice", new
            {
                YearId = year, TypeCode = "FVZ", IssueDate = new DateTime(2025, 3, 10), ContractorPosition = contractor, IsSmeProcedure = true,
                Currency = "EUR", CurrencyRateTableId = Api.NewId(), Features = new[] { 4 }, VatRegisters = new object[0],
                Records = new[] { new { No = 1, Account = new { Synthetic = 200 }, ValuePLN = 10m, Features = new[] { 2 }, DimensionSplits = new[] { new { SplitValue = 3m, Dimensions = new object[0] } } } }
            });
            Assert.Equal(new[] { "CurrencyRateTableId", "Features[0]", "Records[0].DimensionSplits", "Records[0].Features[0]", "TypeCode" },
                model.Children<JProperty>().Select(p => p.Name).OrderBy(n => n, StringComparer.Ordinal));
            // Under TypeCode the route's type mismatch comes first and the SME message second.
            Assert.Contains("Nieobsługiwany charakter", (string)model["TypeCode"][0]);
            Assert.Contains("IsSmeProcedure nie może być zaznaczone", (string)model["TypeCode"][1]);

            // FVS on the simple route is refused with a message naming [Normal].
            Assert.Contains("[Normal]", (string)BadRequest("POST", "2026.0", "NewSimple",
                new { YearId = year, TypeCode = "FVS", IssueDate = new DateTime(2025, 3, 10), Records = new object[0] })["TypeCode"][0]);
            // An unknown type code answers 400 with the error under TypeCode, not 404.
            Assert.Contains("Nie odnaleziono obiektu", (string)BadRequest("PATCH", "2025.1", "NewPurchaseInvoice",
                new { YearId = year, TypeCode = "XX", IssueDate = new DateTime(2025, 3, 10), ContractorPosition = contractor, Records = new object[0], VatRegisters = new object[0] })["TypeCode"][0]);

            // the SME procedure is allowed for a margin purchase only
            var margin = Api.Send("PATCH", $"api/v2025.1/{Issue}/NewPurchaseInvoice", new
            {
                YearId = year, TypeCode = "FVM", IssueDate = new DateTime(2025, 3, 10), ContractorPosition = contractor, IsSmeProcedure = true,
                Records = new object[0], VatRegisters = new object[0]
            });
            // This body differs from the refused ones by its type code, FVM on the purchase route,
            // and answers 200.
            Assert.Equal(200, (int)margin.StatusCode);
        }

        [Fact]
        public void CustomDocumentChecksAnswerBadRequestPerField()
        {
            var (year, contractor, _) = Setup();
            string inEu = "E" + Api.NewId(), outsideEu = "N" + Api.NewId();
            // Two active countries, the first marked IsEU and the second not; the OSS checks below
            // use one or the other.
            Api.Sql("INSERT INTO dbo.WS_FKCountries (Code, IsActive, IsEU) VALUES (@p0, true, true), (@p1, true, false)", inEu, outsideEu);
            foreach (var version in new[] { "2025.1", "2026.1" })
            {
                // Builds a body whose only variable parts are the type, the SME flag, the
                // register's VAT rate and its OSS delivery country.
                object Custom(string type, bool sme, string rate, string delivery) => new
                {
                    YearId = year, TypeCode = type, IssueDate = new DateTime(2025, 3, 10), ContractorPosition = contractor, IsSmeProcedure = sme,
                    Records = new[] { new { No = 1, Account = new { Synthetic = 100 }, ValuePLN = 10m } },
                    VatRegisters = new[] { new { DefinitionId = 1, VatRate = rate, OssDeliveryCountry = delivery } }
                };

                // Besides the five keys of the predefined case, a delivery country outside the EU
                // adds an error under VatRegisters[0].OssDeliveryCountry, and TypeCode holds only
                // the SME message.
                var model = BadRequest("PATCH", version, "NewCustom", new
                {
                    YearId = year, TypeCode = "PK", IssueDate = new DateTime(2025, 3, 10), IsSmeProcedure = true, Currency = "EUR", CurrencyRateTableId = Api.NewId(),
                    Features = new[] { 4 },
                    Records = new[] { new { No = 1, ValuePLN = 10m, Features = new[] { 2 }, DimensionSplits = new[] { new { SplitValue = 3m, Dimensions = new object[0] } } } },
                    VatRegisters = new[] { new { DefinitionId = 1, OssDeliveryCountry = outsideEu, OssShippingCountry = inEu } }
                });
                Assert.Equal(new[] { "CurrencyRateTableId", "Features[0]", "Records[0].DimensionSplits", "Records[0].Features[0]", "TypeCode", "VatRegisters[0].OssDeliveryCountry" },
                    model.Children<JProperty>().Select(p => p.Name).OrderBy(n => n, StringComparer.Ordinal));
                Assert.Contains("IsSmeProcedure nie może być zaznaczone", (string)model["TypeCode"][0]);

                // an unknown type is a model error, not a failure
                Assert.Contains("Nie odnaleziono obiektu", (string)BadRequest("POST", version, "NewCustom", Custom("XX", false, "23", null))["TypeCode"][0]);
                // ZZ with the SME procedure needs NP rates only
                Assert.Contains("stawki VAT muszą być NP", (string)BadRequest("PATCH", version, "NewCustom", Custom("ZZ", true, "23", inEu))["TypeCode"][0]);
                // The same ZZ body with rate NP instead of 23 passes, so the rate alone decided
                // the refusal above.
                Assert.Equal(200, (int)Api.Send("PATCH", $"api/v{version}/{Issue}/NewCustom", Custom("ZZ", true, "NP", inEu)).StatusCode);
            }
        }

        [Fact]
        public void UnknownYearContractorOrBankAccountAnswerNotFound()
        {
            var (year, contractor, bankAccount) = Setup();
            var otherContractor = Api.NewId();
            // A contractor that exists but does not own the bank account created in Setup.
            Api.Sql("INSERT INTO dbo.WS_FKContractors (Position, Code, Name) VALUES (@p0, @p1, 'Inny')", otherContractor, "K" + otherContractor);
            // This year and contractor are never inserted. Each 404 message must contain the
            // missing id in brackets, such as [32767].
            int unknownYear = 32767, unknownContractor = Api.NewId();

            void NotFound(string method, string version, string route, object body, string message)
            {
                var response = Api.Send(method, $"api/v{version}/{Issue}/{route}", body);
                Assert.Equal(404, (int)response.StatusCode);
                Assert.Contains(message, (string)response.Json()["Message"]);
            }

            foreach (var version in new[] { "2025.1", "2026.0", "2026.1" })
            {
                // Every case is tried with both POST and PATCH, which must answer the same 404.
                foreach (var method in new[] { "POST", "PATCH" })
                {
                    NotFound(method, version, "NewSaleInvoice", Invoice(unknownYear, contractor, "FVS", "FVS"), $"[{unknownYear}]");
                    NotFound(method, version, "NewCustom", new
                    {
                        YearId = year, TypeCode = "PK", IssueDate = new DateTime(2025, 3, 10), ContractorPosition = otherContractor, Records = new object[0],
                        Transactions = new[] { new { ValuePLN = 1m, BankAccountId = bankAccount } }
                    }, $"[{bankAccount}]");
                    // The unknown-contractor case is asserted only for 2025.1 and 2026.0.
                    if (version != "2026.1")
                    {
                        NotFound(method, version, "NewPurchaseInvoice", Invoice(year, unknownContractor, "FVZ", "FVZ"), $"[{unknownContractor}]");
                    }
                }
            }
        }
    }
}
