/*
 * Exception for a dictionary entry that cannot be found; the message shows the dictionary and
 * entry codes in brackets, and SwaggerDescription holds a fixed version.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class AdditionalAccountPositionNotFoundException : Exception
    {
        public const string SwaggerDescription = "Nie odnaleziono pozycji słownika.";
        public AdditionalAccountPositionNotFoundException(string dictionaryCode, string code) : base($"Nie odnaleziono pozycji słownika [{dictionaryCode}] o kodzie [{code}].") { }
    }
}
