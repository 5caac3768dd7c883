/*
 * Builds Polish error texts from codes, so generic exceptions can be raised with consistent
 * wording. Some texts match the messages of the dedicated exception classes word for word, for
 * example AdditionalAccountPositionNotFound and AdditionalDimensionNotFound. The class is
 * internal, so it is visible only inside this assembly.
 */
namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    internal static class ErrorMessages
    {
        /// <summary>
        /// Fixed text for the API docs. It sits beside the matching message builder because it
        /// takes no code.
        /// </summary>
        public const string ProductTypePositionNotFoundSwaggerDescription = "W przypadku gdy nie odnaleziono pozycji rodzaju towaru.";
        public static string ProductTypePositionNotFound(string code) => $"Nie odnaleziono pozycji rodzaju towaru o kodzie [{code}].";
        public static string AccountingSchemeNotFound(string code) => $"Nie odnaleziono żądanego ustawienia schematu księgowań o kodzie [{code}].";
        /// <summary>
        /// The not-found and more-than-one pairs cover both ways a lookup can fail when it must
        /// match exactly one setting.
        /// </summary>
        public static string FoundMoreThanOneAccountingScheme(string code) => $"Znaleziono więcej niż jedno ustawienie schematu księgowań o kodzie [{code}].";
        public static string DocumentTypeNotFoundByFeature(string documentTypeFeatureName) => $"Nie odnaleziono żądanego ustawienia typu dokumentu o cesze [{documentTypeFeatureName}]";
        public static string FoundMoreThanOneDocumentTypeByFeature(string documentTypeFeatureName) => $"Znaleziono więcej niż jedno ustawienie typu dokumentu o cesze [{documentTypeFeatureName}]";
        public static string DocumentTypeNotFound(string documentTypeCode) => $"Nie odnaleziono żądanego ustawienia typu dokumentu o kodzie [{documentTypeCode}].";
        public static string DocumentTypeNotFoundByCodeAndFeature(string documentTypeCode, string documentTypeFeatureName) => $"Nie odnaleziono żądanego ustawienia typu dokumentu o kodzie [{documentTypeCode}] i cesze [{documentTypeFeatureName}].";
        public static string FoundMoreThanOneDocumentTypeByCodeAndFeature(string documentTypeCode, string documentTypeFeatureName) => $"Znaleziono więcej niż jedno ustawienie typu dokumentu o kodzie [{documentTypeCode}] i cesze [{documentTypeFeatureName}].";
        public static string FoundMoreThanOneDocumentType(string documentTypeCode) => $"Znaleziono więcej niż jedno ustawienie typu dokumentu o kodzie [{documentTypeCode}].";
        public static string ContractorPositionNotFound(string code) => $"Nie odnaleziono żądanego kontrahenta o kodzie [{code}].";
        public static string AdditionalAccountPositionNotFound(string additionalAccount, string code) => $"Nie odnaleziono pozycji słownika [{additionalAccount}] o kodzie [{code}].";
        /// <summary>
        /// dimensionIndex is padded to two digits, so index 7 gives Wymiaru07. An index of 100 or
        /// more keeps all its digits, because PadLeft never truncates.
        /// </summary>
        public static string MissingAdditionalDictionaryForDimension(string dictionaryCode, int dimensionIndex) => $"Nie podano wartości elementu słownika [{dictionaryCode}] w celu konfiguracji Wymiaru{dimensionIndex.ToString().PadLeft(2, '0')}";
        public static string AdditionalDimensionNotFound(string dimensionCode, string code) => $"Nie odnaleziono wartości wymiaru w słowniku [{dimensionCode}] dla elementu o kodzie [{code}].";

        public static string AdditionalDimensionWithIndexNotFound(string dimensionCode, int dimensionIndex) => $"Nie odnaleziono wymiaru o kodzie {dimensionCode} dla Wymiaru{dimensionIndex.ToString().PadLeft(2, '0')}";
    }
}
