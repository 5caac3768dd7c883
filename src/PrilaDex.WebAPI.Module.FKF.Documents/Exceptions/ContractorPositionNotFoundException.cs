/*
 * Exception for a contractor position code that cannot be found, with the code in brackets and a
 * fixed SwaggerDescription.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class ContractorPositionNotFoundException : Exception
    {
        public const string SwaggerDescription = "Nie odnaleziono pozycji kontrahenta.";
        public ContractorPositionNotFoundException(string code) : base($"Nie odnaleziono pozycji kontrahenta o kodzie [{code}].") { }
    }
}
