/*
 * Exception for a missing product type position; the message brackets the code, and
 * SwaggerDescription is fixed.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class ProductTypePositionNotFoundException : Exception
    {
        public const string SwaggerDescription = "Nie odnaleziono pozycji rodzaju towaru.";
        public ProductTypePositionNotFoundException(string code) : base($"Nie odnaleziono pozycji rodzaju towaru o kodzie [{code}].") { }
    }
}
