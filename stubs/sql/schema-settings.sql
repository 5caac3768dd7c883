-- The FK settings as PostgreSQL (stand-in for the FK configurator's settings in the FK SQL Server database): accounting
-- schemes and their positions, document types and their VAT registries, dictionary elements, dimensions and additional
-- dictionaries, read by the module's SQL.Commands (FkSettingsDataAdapter) and the configurator's Repository; and the
-- year that covers a date (FK common module). Enum columns hold the enum's number.
SET client_min_messages = warning;
CREATE SCHEMA IF NOT EXISTS dbo;

CREATE TABLE IF NOT EXISTS dbo.WS_FkAccountingSchemes (Oid serial PRIMARY KEY, Code text NOT NULL);

-- Side: 0 debit, 1 credit; Kind: 1 net (contractor), 2 gross, 3 VAT; AccountNumber with the hashes #K, #D, #RK, #T, #RT, #RC, #A01..#A20
CREATE TABLE IF NOT EXISTS dbo.WS_FkAccountingSchemePositions (Oid serial PRIMARY KEY, AccountingSchemeId int NOT NULL,
  Position int NOT NULL, Side int NOT NULL, Kind int NOT NULL, Description text, AccountNumber text NOT NULL,
  ParallelWriteMode int NOT NULL DEFAULT 0, PositionType int NOT NULL DEFAULT 0, Multiplier numeric(18,4) NOT NULL DEFAULT 1,
  Dimension01 text, Dimension02 text, Dimension03 text, Dimension04 text, Dimension05 text,
  Dimension06 text, Dimension07 text, Dimension08 text, Dimension09 text, Dimension10 text);

-- DocumentPeriodType, VatRegistryPeriodType: 0 issue, 1 document, 2 operation, 3 receipt date
CREATE TABLE IF NOT EXISTS dbo.WS_FkDocumentTypes (Oid serial PRIMARY KEY, Code text NOT NULL, Content text,
  JPK_V7DocumentAttribute int NOT NULL DEFAULT 0, DocumentPeriodType int NOT NULL DEFAULT 0, VatRegistryPeriodType int NOT NULL DEFAULT 0,
  Feature text, DocumentFeatureForVerification text, TransactionMarker int);

CREATE TABLE IF NOT EXISTS dbo.WS_FkDocumentTypeVatRegistries (Oid serial PRIMARY KEY, DocumentTypeId int NOT NULL,
  VatRegistryId int NOT NULL, PositionType int NOT NULL DEFAULT 0, Multiplier numeric(18,4) NOT NULL DEFAULT 1);

-- Type: DictionaryType (1 contractor, 2 contractor kind, 3 department, 4 product, 5 product kind, 6 cost type, 101..120 additional)
CREATE TABLE IF NOT EXISTS dbo.WS_FkDictionaryElements (Code text NOT NULL, Type int NOT NULL, Position int, Dimension text,
  PRIMARY KEY (Code, Type));

CREATE TABLE IF NOT EXISTS dbo.WS_FkDimensions (Code text NOT NULL, "Index" int NOT NULL, PRIMARY KEY (Code, "Index"));

-- Code: #A01..#A20; DictionaryWorkMode: 1 mapped, 2 central, 3 global, 4 declared
CREATE TABLE IF NOT EXISTS dbo.WS_FkAdditionalDictionaryElements (Code text PRIMARY KEY, DictionaryWorkMode int NOT NULL);

CREATE OR REPLACE FUNCTION dbo.essp_WS_FkAdditionalDictionaryElements_RetrieveAll()
RETURNS SETOF dbo.WS_FkAdditionalDictionaryElements LANGUAGE sql AS
$$ SELECT * FROM dbo.WS_FkAdditionalDictionaryElements ORDER BY Code $$;

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKYears_RetrieveByDate("date" date) RETURNS SETOF dbo.WS_FKYears LANGUAGE sql AS
$$ SELECT * FROM dbo.WS_FKYears y WHERE $1 BETWEEN y.DateFrom AND y.DateTo ORDER BY y.Id LIMIT 1 $$;
