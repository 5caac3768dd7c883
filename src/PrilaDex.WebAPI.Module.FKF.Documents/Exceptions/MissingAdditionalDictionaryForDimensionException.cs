/*
 * Exception for a dictionary value that was not supplied for a dimension; the index is padded to
 * two digits, so index 4 prints as Wymiaru04.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class MissingAdditionalDictionaryForDimensionException : Exception
    {
        public const string SwaggerDescription = "Nie podano wartości elementu słownika.";
        public MissingAdditionalDictionaryForDimensionException(string dictionaryCode, int dimensionIndex) : base($"Nie podano wartości elementu słownika [{dictionaryCode}] w celu konfiguracji Wymiaru{dimensionIndex.ToString().PadLeft(2, '0')}") { }
    }
}
