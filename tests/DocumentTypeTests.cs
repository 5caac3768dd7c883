/*
 * Checks that the document-types endpoint returns only the types stored for the requested year,
 * with their codes and names, and that both an unseeded year and an unknown route answer 404.
 */
using Xunit;

namespace FKDocuments.Tests
{
    public class DocumentTypeTests
    {
        [Fact]
        public void DocumentTypesOfAYearAnswerTheTypesOfThatYear()
        {
            var year = Api.NewYear();
            var other = Api.NewYear();
            // Two rows belong to the requested year and one to another year, so the response must
            // leave out 'XX'.
            Api.Sql("INSERT INTO fk.def_dok (\"dSkrot\", \"dNazwa\", \"rokId\", \"dWzor\") VALUES ('FVS', 'Faktura sprzedaży', @p0, 1), ('KP', 'Kasa przyjmie', @p0, 0), ('XX', 'Inny rok', @p1, 0)", (short)year, (short)other);

            var response = Api.Send("GET", $"api/v2025.1/FKDocuments/DocumentTypes/{year}");

            Assert.Equal(200, (int)response.StatusCode);
            var types = response.Json();
            Assert.Equal(new[] { "FVS", "KP" }, new[] { (string)types[0]["Code"], (string)types[1]["Code"] });
            Assert.Equal("Faktura sprzedaży", (string)types[0]["Name"]);
        }

        [Fact]
        public void UnknownYearAndUnknownRouteAnswerNotFound()
        {
            // 32767 is short.MaxValue, a year expected to have no types.
            Assert.Equal(404, (int)Api.Send("GET", "api/v2025.1/FKDocuments/DocumentTypes/32767").StatusCode);
            Assert.Equal(404, (int)Api.Send("GET", "api/v2025.1/FKDocuments/NoSuchRoute/1/2/3").StatusCode);
        }
    }
}
