/*
 * Exception for attachment content that is not valid Base-64; it takes no arguments, and its
 * message is the same text as SwaggerDescription.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class RdfBase64ContentAttachemntInvalidException:Exception
    {
        public const string SwaggerDescription = "Przesłana treść załącznika nie jest prawidłowym formatem Base-64. Nieprawidłowa długość tablicy lub ciągu znaków Base-64.";
        public RdfBase64ContentAttachemntInvalidException():base("Przesłana treść załącznika nie jest prawidłowym formatem Base-64. Nieprawidłowa długość tablicy lub ciągu znaków Base-64.") { }
    }
}
