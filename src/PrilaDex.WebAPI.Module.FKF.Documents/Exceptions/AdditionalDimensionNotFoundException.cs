/*
 * Exception for a dimension value missing from a dictionary for an element; the message brackets
 * both codes, and SwaggerDescription holds a fixed version for the API docs.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class AdditionalDimensionNotFoundException : Exception
    {
        public const string SwaggerDescription = "Nie odnaleziono wartości wymiaru w słowniku dla elementu.";
        public AdditionalDimensionNotFoundException(string dictionaryCode, string code) : base( $"Nie odnaleziono wartości wymiaru w słowniku [{dictionaryCode}] dla elementu o kodzie [{code}].") { }
    }
}
