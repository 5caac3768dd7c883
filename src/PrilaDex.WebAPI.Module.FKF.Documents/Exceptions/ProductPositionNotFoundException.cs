/*
 * Exception for a product position code that cannot be found, with the code in brackets and a
 * fixed SwaggerDescription.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class ProductPositionNotFoundException : Exception
    {
        public const string SwaggerDescription = "Nie odnaleziono pozycji towaru.";
        public ProductPositionNotFoundException(string code) : base($"Nie odnaleziono pozycji towaru o kodzie [{code}].") { }
    }
}
