/*
 * Exception for a missing contractor type position; the message brackets the code, and
 * SwaggerDescription gives the fixed API-doc text.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class ContractorTypePositionNotFoundException : Exception
    {
        public const string SwaggerDescription = "Nie odnaleziono pozycji rodzaju kontrahenta o kodzie.";
        public ContractorTypePositionNotFoundException(string code) : base($"Nie odnaleziono pozycji rodzaju kontrahenta o kodzie [{code}].") { }
    }
}
