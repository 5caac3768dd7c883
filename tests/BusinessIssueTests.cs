/*
 * Posts sale and purchase invoices and their corrections to the invoice-posting routes of several
 * API versions and checks the stored document's header, accounting records and VAT registers. Each
 * test builds its own settings through Books, which writes a fresh year, document type, contractor
 * and accounting scheme. Sale and Purchase add the scheme positions and the dictionary or
 * VAT-registry rows each flow needs, Invoice builds the body, and Created or Post send it. Only
 * the additional dictionaries (#A01, #A02) are shared between tests. Records and VatRegisters
 * flatten the answer into strings, so one assertion compares a whole posting.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FKDocuments.Tests
{
    /// <summary>FKDocumentsBussinessIssue: invoices posted by the FK settings' accounting schemes (2025.x service, 2026.x MediatR).</summary>
    public class BusinessIssueTests
    {
        /// <summary>
        /// Every call goes to api/v{version}/Route/{action}, so the same body can run against any
        /// version.
        /// </summary>
        private const string Route = "FKDocumentsBussinessIssue";

        /// <summary>A year covering one day of its own, an FK document type of the character, a contractor, and the settings:
        /// a document type with VAT registry 5 (and more as given) and a scheme of the given positions "position,side,kind,account".</summary>
        private sealed class Books
        {
            /// <summary>
            /// Year, Id and Contractor come from Api.NewYear and Api.NewId and never collide with
            /// other tests. Scheme is the scheme's returned Oid, which Set filters on.
            /// </summary>
            public int Year, Contractor, Id, Scheme;
            public string Code, Feature;
            public DateTime Date;

            /// <summary>
            /// The scheme is inserted before its positions because each position row needs the
            /// scheme's returned Oid.
            /// </summary>
            public Books(int character, params string[] positions)
            {
                Year = Api.NewYear();
                Id = Api.NewId();
                Contractor = Api.NewId();
                Code = "B" + Id;
                Feature = "F" + Id;
                // Each year covers exactly one day, offset from a fixed base by its own id. An
                // invoice dated Date therefore finds only this year, and a date outside every
                // year's day finds none.
                Date = new DateTime(2100, 1, 1).AddDays(Year);
                Api.Sql("UPDATE dbo.WS_FKYears SET DateFrom = @p1, DateTo = @p1 WHERE Id = @p0", Year, Date);
                // The character lands in dWzor of the engine's type row;
                // ModelErrorsAnswerBadRequest shows that a character which does not match the
                // called action answers 400.
                Api.Sql("INSERT INTO fk.def_dok (\"dSkrot\", \"dNazwa\", \"rokId\", \"dWzor\") VALUES (@p0, 'Typ', @p1, @p2)", Code, (short)Year, (short)character);
                Api.Sql("INSERT INTO dbo.WS_FKContractors (Position, Code, Name) VALUES (@p0, @p1, 'Kontrahent')", Contractor, "K" + Id);
                // Content expands #N to the document number and #K to the contractor code, as
                // Created checks with "Faktura FV/{Id} dla K{Id}".
                var type = Api.Scalar("INSERT INTO dbo.WS_FkDocumentTypes (Code, Content, Feature) VALUES (@p0, 'Faktura #N dla #K', @p1) RETURNING Oid", Code, Feature);
                // Every type starts with registry 5 at multiplier 1, so a sale's whole net goes to
                // registry 5.
                VatRegistry(type, 5, 1m);
                Scheme = Api.Scalar("INSERT INTO dbo.WS_FkAccountingSchemes (Code) VALUES (@p0) RETURNING Oid", Code);
                // Each string splits into position, side, kind and account. Every position gets
                // the description "Opis #N #T", which the sale test reads back as "Opis FV/{Id}
                // T1{Id}", so in descriptions #T becomes the product code.
                foreach (var p in positions.Select(p => p.Split(',')))
                {
                    Api.Sql("INSERT INTO dbo.WS_FkAccountingSchemePositions (AccountingSchemeId, Position, Side, Kind, AccountNumber, Description) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                        Scheme, int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2]), p[3], "Opis #N #T");
                }
            }

            public static void VatRegistry(int type, int registry, decimal multiplier) =>
                Api.Sql("INSERT INTO dbo.WS_FkDocumentTypeVatRegistries (DocumentTypeId, VatRegistryId, Multiplier) VALUES (@p0, @p1, @p2)", type, registry, multiplier);

            /// <summary>Sets the account and the first dimension of the scheme's net position.</summary>
            public void Set(string account, string dimension = null) =>
                Api.Sql("UPDATE dbo.WS_FkAccountingSchemePositions SET AccountNumber = @p1, Dimension01 = @p2 WHERE AccountingSchemeId = @p0 AND Kind = 1", Scheme, account, dimension);

            /// <summary>
            /// The body always has two positions: net 100 and 50 at rates 23 and 8, which total 177
            /// gross and 27 VAT. sign scales every amount, so sign -0.1 gives -17.70 gross and sign
            /// -1 gives a full negation.
            /// </summary>
            public JObject Invoice(decimal sign = 1) => JObject.FromObject(new
            {
                DocumentType = Code,
                DocumentNumber = "FV/" + Id,
                Contractor = "K" + Id,
                ContractorPosition = Contractor,
                IssueDate = Date,
                DocumentDate = Date,
                MaturityDate = Date.AddDays(14),
                Positions = new[]
                {
                    new { PositionType = 0, VatRate = "23", NetValuePLN = 100m * sign, VatValuePLN = 23m * sign, GrossValuePLN = 123m * sign, Product = "T1" + Id },
                    new { PositionType = 0, VatRate = "8", NetValuePLN = 50m * sign, VatValuePLN = 4m * sign, GrossValuePLN = 54m * sign, Product = "T2" + Id }
                },
                Corrections = new[] { new { DocumentNumber = "FV/1", DocumentDate = Date } }
            });
        }

        /// <summary>
        /// Maps a code of a given type to a position or a dimension; these tests add products under
        /// type 4, contractors under 1, departments under 3 and additional-dictionary values under
        /// 102.
        /// </summary>
        private static void Dictionary(string code, int type, int? position, string dimension = null) =>
            Api.Sql("INSERT INTO dbo.WS_FkDictionaryElements (Code, Type, Position, Dimension) VALUES (@p0, @p1, @p2, @p3)", code, type, position, dimension);

        /// <summary>
        /// The #A codes are not made per id, so they persist across tests and runs; the insert
        /// upserts on Code, and a later call rewrites the work mode.
        /// </summary>
        private static void AdditionalDictionary(string code, int mode) =>
            Api.Sql("INSERT INTO dbo.WS_FkAdditionalDictionaryElements (Code, DictionaryWorkMode) VALUES (@p0, @p1) ON CONFLICT (Code) DO UPDATE SET DictionaryWorkMode = @p1", code, mode);

        private static int Post(string version, string action, JObject body) =>
            (int)Api.Send("POST", $"api/v{version}/{Route}/{action}", body).StatusCode;

        private static JToken Created(string version, string action, JObject body, Books books) =>
            Created(Api.Send("POST", $"api/v{version}/{Route}/{action}", body), books);

        /// <summary>Checks 201 and the header; answers the stored document.</summary>
        private static JToken Created(HttpResponseMessage response, Books books)
        {
            // The body is parsed before the status check, so a failing assertion prints the
            // server's answer.
            var document = response.Json();
            Assert.True(201 == (int)response.StatusCode, document.ToString());
            Assert.Equal(books.Year, (int)document["YearId"]);
            Assert.Equal(books.Code, (string)document["TypeCode"]);
            Assert.Equal(books.Contractor, (int)document["ContractorPosition"]);
            Assert.Equal($"Faktura FV/{books.Id} dla K{books.Id}", (string)document["Content"]);
            return document;
        }

        /// <summary>"account side value" of each record, in order.</summary>
        private static string Records(JToken document) => string.Join("; ", document["Records"].Select(r =>
            $"{r["Account"]} {((int)r["Side"] == 0 ? "Wn" : "Ma")} {((decimal)r["ValuePLN"]).ToString("0.00", CultureInfo.InvariantCulture)}"));

        private static string VatRegisters(JToken document) => string.Join("; ", document["VatRegisters"].Select(v =>
            $"{v["DefinitionId"]} {v["VatRate"]} {((decimal)v["NetValuePLN"]).ToString("0.00", CultureInfo.InvariantCulture)}"));

        /// <summary>Sale: receivable 201-#K on the debit side against sales 700-#T (net) and VAT 221 on the credit side.</summary>
        private static Books Sale(int character)
        {
            // #K in an account becomes the contractor position and #T the product's dictionary
            // position, so T1 and T2, registered at positions 1 and 2, give the separate records
            // 700-1 and 700-2.
            var books = new Books(character, "1,0,2,201-#K", "1,1,1,700-#T", "1,1,3,221");
            Dictionary("T1" + books.Id, 4, 1);
            Dictionary("T2" + books.Id, 4, 2);
            return books;
        }

        /// <summary>Purchase: cost 402 (net) and VAT 221 on the debit side against the payable 202-#K (gross); VAT registries 5 and 6 half each.</summary>
        private static Books Purchase(int character)
        {
            var books = new Books(character, "1,0,1,402", "1,0,3,221", "1,1,2,202-#K");
            // Adds registry 6 at 0.5 to the new type; the next line lowers registry 5, which Books
            // set to 1, to 0.5, so the two halves add up to the net.
            Books.VatRegistry(Api.Scalar("SELECT Oid FROM dbo.WS_FkDocumentTypes WHERE Code = @p0", books.Code), 6, 0.5m);
            Api.Sql("UPDATE dbo.WS_FkDocumentTypeVatRegistries SET Multiplier = 0.5 WHERE VatRegistryId = 5 AND DocumentTypeId = (SELECT Oid FROM dbo.WS_FkDocumentTypes WHERE Code = @p0)", books.Code);
            return books;
        }

        /// <summary>
        /// The sale is sent without DocumentType, so the type is found by DocumentTypeFeature, and
        /// Location points at the FKDocuments Get route. The amounts trace as 100 + 50 net plus 23
        /// + 4 VAT, which gives 177 on 201-{contractor}. The correction keeps DocumentType as well
        /// as the feature.
        /// </summary>
        [Fact]
        public void SaleInvoiceAndCorrectionThroughTheServiceFollowTheScheme()
        {
            var sale = Sale(3);
            var body = sale.Invoice();
            body["DocumentType"] = null;
            body["DocumentTypeFeature"] = sale.Feature;
            var response = Api.Send("POST", $"api/v2025.1/{Route}/NewSaleInvoice", body);
            var invoice = Created(response, sale);
            Assert.EndsWith($"/api/FKDocuments/{(int)invoice["Id"]}?action=Get&yearId={sale.Year}", response.Headers.Location.ToString());
            Assert.Equal($"201-{sale.Contractor} Wn 177.00; 700-1 Ma 100.00; 700-2 Ma 50.00; 221 Ma 27.00", Records(invoice));
            Assert.Equal($"Opis FV/{sale.Id} T1{sale.Id}", (string)invoice["Records"][1]["Description"]);
            Assert.Equal("5 23 100.00; 5 8 50.00", VatRegisters(invoice));

            var correction = Sale(12);
            body = correction.Invoice(-0.1m);
            body["DocumentTypeFeature"] = correction.Feature;
            var document = Created("2026.1", "NewSaleInvoiceCorrection", body, correction);
            Assert.Equal($"201-{correction.Contractor} Wn -17.70; 700-1 Ma -10.00; 700-2 Ma -5.00; 221 Ma -2.70", Records(document));
        }

        /// <summary>
        /// Same flow through 2026.2, except that the correction sends only DocumentType, with no
        /// feature.
        /// </summary>
        [Fact]
        public void SaleInvoiceAndCorrectionThroughMediatRFollowTheScheme()
        {
            var sale = Sale(3);
            var body = sale.Invoice();
            body["DocumentType"] = null;
            body["DocumentTypeFeature"] = sale.Feature;
            var invoice = Created("2026.2", "NewSaleInvoice", body, sale);
            Assert.Equal($"201-{sale.Contractor} Wn 177.00; 700-1 Ma 100.00; 700-2 Ma 50.00; 221 Ma 27.00", Records(invoice));
            Assert.Equal("5 23 100.00; 5 8 50.00", VatRegisters(invoice));

            var correction = Sale(12);
            var document = Created("2026.2", "NewSaleInvoiceCorrection", correction.Invoice(-0.1m), correction);
            Assert.Equal($"201-{correction.Contractor} Wn -17.70; 700-1 Ma -10.00; 700-2 Ma -5.00; 221 Ma -2.70", Records(document));
        }

        /// <summary>
        /// Raising the first net to 100.01 makes the half split uneven: registry 5 gets 50.00 and
        /// registry 6 gets the remaining 50.01 at rate 23. Cost 402 totals 150.01 against a payable
        /// of 177.01.
        /// </summary>
        [Fact]
        public void PurchaseInvoiceAndCorrectionThroughTheServiceFollowTheScheme()
        {
            var purchase = Purchase(2);
            var body = purchase.Invoice();
            body["Positions"][0]["NetValuePLN"] = 100.01m;
            body["Positions"][0]["GrossValuePLN"] = 123.01m;
            var invoice = Created("2025.2", "NewPurchaseInvoice", body, purchase);
            Assert.Equal($"402 Wn 150.01; 202-{purchase.Contractor} Ma 177.01; 221 Wn 27.00", Records(invoice));
            Assert.Equal("5 23 50.00; 6 23 50.01; 5 8 25.00; 6 8 25.00", VatRegisters(invoice));

            var correction = Purchase(11);
            var document = Created("2026.0", "NewPurchaseInvoiceCorrection", correction.Invoice(-1), correction);
            Assert.Equal($"402 Wn -150.00; 202-{correction.Contractor} Ma -177.00; 221 Wn -27.00", Records(document));
        }

        /// <summary>
        /// ContractorPosition is cleared, so the contractor is found by its code K{Id} through the
        /// type 1 dictionary element; the answer still carries that position. At sign -1, net -100
        /// splits into -50 per registry and net -50 into -25 per registry.
        /// </summary>
        [Fact]
        public void PurchaseInvoiceAndCorrectionThroughMediatRFollowTheScheme()
        {
            var purchase = Purchase(2);
            var body = purchase.Invoice();
            body["ContractorPosition"] = null;
            Dictionary("K" + purchase.Id, 1, purchase.Contractor);
            var invoice = Created("2026.1", "NewPurchaseInvoice", body, purchase);
            Assert.Equal($"402 Wn 150.00; 202-{purchase.Contractor} Ma 177.00; 221 Wn 27.00", Records(invoice));

            var correction = Purchase(11);
            var document = Created("2026.2", "NewPurchaseInvoiceCorrection", correction.Invoice(-1), correction);
            Assert.Equal($"402 Wn -150.00; 202-{correction.Contractor} Ma -177.00; 221 Wn -27.00", Records(document));
            Assert.Equal("5 23 -50.00; 6 23 -50.00; 5 8 -25.00; 6 8 -25.00", VatRegisters(document));
        }

        /// <summary>
        /// Each lookup fails with 404 in turn: an unknown type, an unknown scheme, no contractor
        /// position and no dictionary element for the code, and an issue date outside every year. A
        /// second scheme, and then a second type, under the same code makes the settings ambiguous.
        /// The duplicate scheme stays, so the last call has both duplicates.
        /// </summary>
        [Theory]
        [InlineData("2025.1", 409)]
        [InlineData("2026.2", 404)]
        public void MissingAndAmbiguousSettingsAnswerTheirStatuses(string version, int notUnique)
        {
            var sale = Sale(3);
            var body = sale.Invoice();
            body["DocumentType"] = "NONE" + sale.Id;
            Assert.Equal(404, Post(version, "NewSaleInvoice", body));
            body["DocumentType"] = sale.Code;
            body["AccountingScheme"] = "NONE" + sale.Id;
            Assert.Equal(404, Post(version, "NewSaleInvoice", body));
            body["AccountingScheme"] = null;
            body["ContractorPosition"] = null;
            Assert.Equal(404, Post(version, "NewSaleInvoice", body));
            body["ContractorPosition"] = sale.Contractor;
            body["IssueDate"] = new DateTime(1990, 1, 1);
            Assert.Equal(404, Post(version, "NewSaleInvoice", body));

            body["IssueDate"] = sale.Date;
            Api.Sql("INSERT INTO dbo.WS_FkAccountingSchemes (Code) VALUES (@p0)", sale.Code);
            Assert.Equal(notUnique, Post(version, "NewSaleInvoice", body));
            Api.Sql("INSERT INTO dbo.WS_FkDocumentTypes (Code) VALUES (@p0)", sale.Code);
            Assert.Equal(notUnique, Post(version, "NewSaleInvoice", body));
        }

        /// <summary>
        /// One body is walked through growing settings. An unknown product fails only while the
        /// account uses #T; it is still "NONE" when the invoice is finally created. #D needs a
        /// Department with a dictionary element, whose position 4 gives 700-4. #A02 then needs
        /// Account02 on every position, a type 102 element for it, and a dbo.WS_FkDimensions row
        /// for that element's dimension. Both positions share 700-4 and come back as one record of
        /// 150.00.
        /// </summary>
        [Theory]
        [InlineData("2025.1")]
        [InlineData("2026.2")]
        public void UnknownPositionsAndDimensionsAndTooDeepAccountsAnswerTheirStatuses(string version)
        {
            var sale = Sale(3);
            var body = sale.Invoice();
            body["Positions"][1]["Product"] = "NONE";
            Assert.Equal(404, Post(version, "NewSaleInvoice", body));

            sale.Set("700-#D");
            body["Department"] = "D" + sale.Id;
            Assert.Equal(404, Post(version, "NewSaleInvoice", body));
            Dictionary("D" + sale.Id, 3, 4);
            sale.Set("700-#D", "#A02");
            AdditionalDictionary("#A02", 1);
            Assert.Equal(404, Post(version, "NewSaleInvoice", body));
            body["Positions"][0]["Account02"] = body["Positions"][1]["Account02"] = "W" + sale.Id;
            Assert.Equal(404, Post(version, "NewSaleInvoice", body));
            Dictionary("W" + sale.Id, 102, null, "DIM" + sale.Id);
            Assert.Equal(404, Post(version, "NewSaleInvoice", body));
            Api.Sql("INSERT INTO dbo.WS_FkDimensions (Code, \"Index\") VALUES (@p0, 1)", "DIM" + sale.Id);
            var document = Created(version, "NewSaleInvoice", body, sale);
            Assert.Equal($"201-{sale.Contractor} Wn 177.00; 700-4 Ma 150.00; 221 Ma 27.00", Records(document));

            // #A20 has no additional-dictionary row, so it answers 404. A five-part Account01
            // under 700-#A01-#A02, and the unknown #X, answer 409.
            sale.Set("700-#A20");
            Assert.Equal(404, Post(version, "NewSaleInvoice", body));
            AdditionalDictionary("#A01", 2);
            sale.Set("700-#A01-#A02");
            body["Positions"][0]["Account01"] = body["Positions"][1]["Account01"] = "1-2-3-4-5";
            Assert.Equal(409, Post(version, "NewSaleInvoice", body));
            sale.Set("700-#X");
            Assert.Equal(409, Post(version, "NewSaleInvoice", body));
        }

        /// <summary>
        /// Purchase settings posted to the sale action fail validation with that message under
        /// ModelState.DocumentType. After the engine's type row is deleted, even the purchase
        /// action answers 400, as does a POST with no body.
        /// </summary>
        [Theory]
        [InlineData("2025.1")]
        [InlineData("2026.2")]
        public void ModelErrorsAnswerBadRequest(string version)
        {
            var purchase = Purchase(2);
            var response = Api.Send("POST", $"api/v{version}/{Route}/NewSaleInvoice", purchase.Invoice());
            Assert.Equal(400, (int)response.StatusCode);
            Assert.Equal("Niewspierany charakter typu dokumentu", (string)response.Json()["ModelState"]["DocumentType"][0]);

            Api.Sql("DELETE FROM fk.def_dok WHERE \"dSkrot\" = @p0", purchase.Code);
            Assert.Equal(400, Post(version, "NewPurchaseInvoice", purchase.Invoice()));
            Assert.Equal(400, (int)Api.Send("POST", $"api/v{version}/{Route}/NewPurchaseInvoice").StatusCode);
        }
    }
}
