/*
 * Exception for a cost type position code that cannot be found, carrying the code in brackets plus
 * a fixed SwaggerDescription.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class CostTypePositionNotFoundException : Exception
    {
        public const string SwaggerDescription = "Nie odnaleziono pozycji rodzaju kosztu.";
        public CostTypePositionNotFoundException(string code) : base($"Nie odnaleziono pozycji rodzaju kosztu o kodzie [{code}].") { }
    }
}
