/*
 * SQL text for reading FK accounting schemes and their positions, document types and their VAT
 * registries, dictionary elements and dimensions. Every filter value is passed as a named
 * parameter such as @Code rather than being built into the text.
 */
namespace PrilaDex.WebAPI.Module.FKF.Documents.SQL
{
    /// <summary>
    /// Zapytania ustawień FK (schematy księgowań, typy dokumentów, słowniki) wykonywane przez FkSettingsDataAdapter.
    /// </summary>
    internal static class Commands
    {
        internal const string FkAccountingScheme_RetrieveByCode =
            "SELECT Oid, Code FROM dbo.WS_FkAccountingSchemes WHERE Code = @Code";

        /// <summary>
        /// Ordering by Position and then Oid gives positions that share a Position number a fixed
        /// order.
        /// </summary>
        internal const string FkAccountingSchemePosition_RetrieveByAccountingSchemeId =
            "SELECT * FROM dbo.WS_FkAccountingSchemePositions WHERE AccountingSchemeId = @AccountingSchemeId ORDER BY Position, Oid";

        internal const string FkDocumentType_RetrieveByCode =
            "SELECT * FROM dbo.WS_FkDocumentTypes WHERE Code = @Code";

        internal const string FkDocumentType_RetrieveByFeature =
            "SELECT * FROM dbo.WS_FkDocumentTypes WHERE Feature = @Feature";

        internal const string FkDocumentType_RetrieveByCodeAndFeature =
            "SELECT * FROM dbo.WS_FkDocumentTypes WHERE Code = @Code AND Feature = @Feature";

        /// <summary>
        /// Ordering by Oid returns a document type's registries in a stable order.
        /// </summary>
        internal const string FkDocumentTypeVatRegistry_RetrieveByDocumentTypeId =
            "SELECT * FROM dbo.WS_FkDocumentTypeVatRegistries WHERE DocumentTypeId = @DocumentTypeId ORDER BY Oid";

        /// <summary>
        /// Returns only the Position column, and no row at all when no element matches the code and
        /// type.
        /// </summary>
        internal const string FkDictionaryElements_RetrievePosition_ByCodeAndType =
            "SELECT Position FROM dbo.WS_FkDictionaryElements WHERE Code = @Code AND Type = @Type";

        internal const string FkDictionaryElements_RetrieveDimension_ByCodeAndType =
            "SELECT Dimension FROM dbo.WS_FkDictionaryElements WHERE Code = @Code AND Type = @Type";

        /// <summary>
        /// Always returns exactly one row holding 1 or 0, so the caller reads a scalar instead of
        /// testing for a row. The double quotes make Index a quoted identifier rather than a
        /// keyword.
        /// </summary>
        internal const string FkDimensions_IsExistsByCodeAndIndex =
            "SELECT CASE WHEN EXISTS (SELECT 1 FROM dbo.WS_FkDimensions WHERE Code = @Code AND \"Index\" = @Index) THEN 1 ELSE 0 END";
    }
}
