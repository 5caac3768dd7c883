/*
 * Exception for a missing department position, with the requested code in brackets and a fixed
 * SwaggerDescription.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class DepartmentNotFoundException : Exception
    {
        public const string SwaggerDescription = "Nie odnaleziono pozycji działu.";
        public DepartmentNotFoundException(string code) : base($"Nie odnaleziono pozycji działu o kodzie [{code}].") { }
    }
}
