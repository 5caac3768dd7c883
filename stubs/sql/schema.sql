-- The FK database as PostgreSQL (stand-in for the FK SQL Server database): the tables the module reads and writes,
-- and one function for each stored procedure it calls, under the names the code uses. No rows: tests and tries
-- insert their own. Loading it again keeps the rows.
SET client_min_messages = warning;
CREATE SCHEMA IF NOT EXISTS dbo;
CREATE SCHEMA IF NOT EXISTS fk;

-- Years (FK common module)
CREATE TABLE IF NOT EXISTS dbo.WS_FKYears (Id int PRIMARY KEY, Name text, DateFrom date, DateTo date);

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKYears_IsExist(YearId int) RETURNS int LANGUAGE sql AS
$$ SELECT coalesce((SELECT Id FROM dbo.WS_FKYears WHERE Id = YearId), -1) $$;

-- Document types (FK definition table, also read by EF Core)
CREATE TABLE IF NOT EXISTS fk.def_dok ("id" serial PRIMARY KEY, "dSkrot" text NOT NULL, "dNazwa" text, "rokId" smallint NOT NULL, "dWzor" smallint NOT NULL DEFAULT 0);

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocumentTypes_RetrieveAll()
RETURNS TABLE (Oid int, Code text, Name text, YearOid int, "Character" int) LANGUAGE sql AS
$$ SELECT "id", "dSkrot", "dNazwa", "rokId", "dWzor" FROM fk.def_dok ORDER BY "rokId", "dSkrot" $$;

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocumentTypes_RetrieveAllByYearOid(YearOid int)
RETURNS TABLE (Oid int, Code text, Name text, YearOid int, "Character" int) LANGUAGE sql AS
$$ SELECT "id", "dSkrot", "dNazwa", "rokId", "dWzor" FROM fk.def_dok WHERE "rokId" = $1 ORDER BY "dSkrot" $$;

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocumentTypes_RetrieveByCodeAndYearOid(Code text, YearOid int)
RETURNS TABLE (Oid int, Code text, Name text, YearOid int, "Character" int) LANGUAGE sql AS
$$ SELECT "id", "dSkrot", "dNazwa", "rokId", "dWzor" FROM fk.def_dok WHERE "dSkrot" = $1 AND "rokId" = $2 $$;

-- Contractors, bank accounts, countries, currency tables (FK common module's checks)
CREATE TABLE IF NOT EXISTS dbo.WS_FKContractors (Position int PRIMARY KEY, Code text, Name text, Nip text);
CREATE TABLE IF NOT EXISTS dbo.WS_FKBankAccounts (Id int PRIMARY KEY, Position int NOT NULL);
CREATE TABLE IF NOT EXISTS dbo.WS_FKCountries (Code text PRIMARY KEY, IsActive boolean NOT NULL DEFAULT true, IsEU boolean NOT NULL DEFAULT true);
CREATE TABLE IF NOT EXISTS dbo.WS_FKCurrencyTables (Id int NOT NULL, Currency text NOT NULL, PRIMARY KEY (Id, Currency));

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKContractors_IsExistByPosition("position" int) RETURNS int LANGUAGE sql AS
$$ SELECT coalesce((SELECT c.Position FROM dbo.WS_FKContractors c WHERE c.Position = $1), 0) $$;
CREATE OR REPLACE FUNCTION dbo.essp_WS_FKContractors_IsExistByCode(Code text) RETURNS int LANGUAGE sql AS
$$ SELECT coalesce((SELECT min(c.Position) FROM dbo.WS_FKContractors c WHERE c.Code = $1), 0) $$;
CREATE OR REPLACE FUNCTION dbo.essp_WS_FKContractors_IsExistByNip(Nip text) RETURNS int LANGUAGE sql AS
$$ SELECT coalesce((SELECT min(c.Position) FROM dbo.WS_FKContractors c WHERE c.Nip = $1), 0) $$;
CREATE OR REPLACE FUNCTION dbo.essp_WS_FKBankAccounts_IsExistByPosition(BankAccountId int, "position" int) RETURNS int LANGUAGE sql AS
$$ SELECT coalesce((SELECT b.Id FROM dbo.WS_FKBankAccounts b WHERE b.Id = $1 AND b.Position = $2), 0) $$;
CREATE OR REPLACE FUNCTION dbo.essp_WS_FKCountries_IsActiveInEU(Code text) RETURNS int LANGUAGE sql AS
$$ SELECT count(*)::int FROM dbo.WS_FKCountries c WHERE c.Code = $1 AND c.IsActive AND c.IsEU $$;
CREATE OR REPLACE FUNCTION dbo.essp_WS_FKCurrencyTables_IsExist(CurrencyTableId int, Currency text) RETURNS int LANGUAGE sql AS
$$ SELECT coalesce((SELECT t.Id FROM dbo.WS_FKCurrencyTables t WHERE t.Id = $1 AND t.Currency = $2), -1) $$;

-- Document list (buffer, accounting books, interim schemes), relations
CREATE TABLE IF NOT EXISTS dbo.WS_FKDocuments (Oid int NOT NULL, YearOid int NOT NULL, Source int NOT NULL, DocumentNumber text,
  TypeCode text, NumberInSeries int NOT NULL DEFAULT 0, Content text, DocumentDate date, PeriodDate date, OperationDate date,
  IssueDate date, ReceiptDate date, ContractorPosition int, Value numeric(18,2) NOT NULL DEFAULT 0,
  ValuePLN numeric(18,2) NOT NULL DEFAULT 0, Currency text, PRIMARY KEY (Oid, YearOid));
CREATE TABLE IF NOT EXISTS dbo.WS_FKDocumentRelations (DocumentOid int NOT NULL, YearOid int NOT NULL, RelatedOid int NOT NULL, RelatedYearOid int NOT NULL);

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocuments_RetrieveAll() RETURNS SETOF dbo.WS_FKDocuments LANGUAGE sql AS
$$ SELECT * FROM dbo.WS_FKDocuments ORDER BY YearOid, Oid $$;

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocuments_RetrieveAllByYearOidAndSourceWithinDateRange(YearOid int, Source int, DateFrom date, DateTo date)
RETURNS SETOF dbo.WS_FKDocuments LANGUAGE sql AS
$$ SELECT * FROM dbo.WS_FKDocuments d WHERE d.YearOid = $1 AND d.Source = $2 AND d.DocumentDate BETWEEN $3 AND $4 ORDER BY d.DocumentDate, d.Oid $$;

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocuments_RetrieveAllByYearOidAndSourceAndContractorPositionWithinDateRange(YearOid int, Source int, ContractorPosition int, DateFrom date, DateTo date)
RETURNS SETOF dbo.WS_FKDocuments LANGUAGE sql AS
$$ SELECT * FROM dbo.WS_FKDocuments d WHERE d.YearOid = $1 AND d.Source = $2 AND d.ContractorPosition = $3 AND d.DocumentDate BETWEEN $4 AND $5 ORDER BY d.DocumentDate, d.Oid $$;

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocuments_RetrieveCountByYearOidAndSourceAndDocumentNumber(YearOid int, Source int, DocumentNumber text)
RETURNS int LANGUAGE sql AS
$$ SELECT count(*)::int FROM dbo.WS_FKDocuments d WHERE d.YearOid = $1 AND d.Source = $2 AND d.DocumentNumber = $3 $$;

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocuments_RetrieveDocumentRelationsByDocumentOidAndYearOid(DocumentOid int, YearOid int)
RETURNS TABLE (Oid int, YearOid int, DocumentNumber text, DocumentDate date) LANGUAGE sql AS
$$ SELECT d.Oid, d.YearOid, d.DocumentNumber, d.DocumentDate FROM dbo.WS_FKDocumentRelations r
   JOIN dbo.WS_FKDocuments d ON d.Oid = r.RelatedOid AND d.YearOid = r.RelatedYearOid
   WHERE r.DocumentOid = $1 AND r.YearOid = $2 ORDER BY d.Oid $$;

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocuments_RetrieveDocumentsCount() RETURNS int LANGUAGE sql AS
$$ SELECT count(*)::int FROM dbo.WS_FKDocuments $$;

-- Features of documents (Kind 0) and of document records (Kind 1)
CREATE TABLE IF NOT EXISTS dbo.WS_FKFeatures (Oid int NOT NULL, YearOid int NOT NULL, Kind int NOT NULL, Name text, Description text,
  BufferOnly boolean NOT NULL DEFAULT false, PRIMARY KEY (Oid, YearOid, Kind));

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKFeatures_RetrieveAllOfDocuments() RETURNS SETOF dbo.WS_FKFeatures LANGUAGE sql AS
$$ SELECT * FROM dbo.WS_FKFeatures f WHERE f.Kind = 0 ORDER BY f.YearOid, f.Oid $$;
CREATE OR REPLACE FUNCTION dbo.essp_WS_FKFeatures_RetrieveAllOfDocumentsByYearOid(YearOid int) RETURNS SETOF dbo.WS_FKFeatures LANGUAGE sql AS
$$ SELECT * FROM dbo.WS_FKFeatures f WHERE f.Kind = 0 AND f.YearOid = $1 ORDER BY f.Oid $$;
CREATE OR REPLACE FUNCTION dbo.essp_WS_FKFeatures_RetrieveAllOfDocumentRecords() RETURNS SETOF dbo.WS_FKFeatures LANGUAGE sql AS
$$ SELECT * FROM dbo.WS_FKFeatures f WHERE f.Kind = 1 ORDER BY f.YearOid, f.Oid $$;
CREATE OR REPLACE FUNCTION dbo.essp_WS_FKFeatures_RetrieveAllOfDocumentRecordsByYearOid(YearOid int) RETURNS SETOF dbo.WS_FKFeatures LANGUAGE sql AS
$$ SELECT * FROM dbo.WS_FKFeatures f WHERE f.Kind = 1 AND f.YearOid = $1 ORDER BY f.Oid $$;
CREATE OR REPLACE FUNCTION dbo.essp_WS_FKFeatures_IsExistOfDocumentByOidAndYearOid(Oid int, YearOid int, BufferOnly boolean) RETURNS int LANGUAGE sql AS
$$ SELECT coalesce((SELECT f.Oid FROM dbo.WS_FKFeatures f WHERE f.Kind = 0 AND f.Oid = $1 AND f.YearOid = $2 AND (NOT $3 OR f.BufferOnly)), -1) $$;
CREATE OR REPLACE FUNCTION dbo.essp_WS_FKFeatures_IsExistOfDocumentRecordByOidAndYearOid(Oid int, YearOid int, BufferOnly boolean) RETURNS int LANGUAGE sql AS
$$ SELECT coalesce((SELECT f.Oid FROM dbo.WS_FKFeatures f WHERE f.Kind = 1 AND f.Oid = $1 AND f.YearOid = $2 AND (NOT $3 OR f.BufferOnly)), -1) $$;

-- Markers of documents (Kind 0) and of transactions (Kind 1)
CREATE TABLE IF NOT EXISTS dbo.WS_FKMarkers (Oid int NOT NULL, Kind int NOT NULL, Name text, PRIMARY KEY (Oid, Kind));

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocuments_RetrieveMarkers() RETURNS TABLE (Oid int, Name text) LANGUAGE sql AS
$$ SELECT m.Oid, m.Name FROM dbo.WS_FKMarkers m WHERE m.Kind = 0 ORDER BY m.Oid $$;
CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocuments_RetrieveTransactionMarkers() RETURNS TABLE (Oid int, Name text) LANGUAGE sql AS
$$ SELECT m.Oid, m.Name FROM dbo.WS_FKMarkers m WHERE m.Kind = 1 ORDER BY m.Oid $$;

-- Paged list of all documents: page from 1, OrderBy 0 ascending, 1 descending (by year and id)
CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocuments_RetrievePagedDocument(page int, "limit" int, orderby int)
RETURNS SETOF dbo.WS_FKDocuments LANGUAGE sql AS
$$ SELECT * FROM dbo.WS_FKDocuments d
   ORDER BY CASE WHEN $3 = 1 THEN -d.YearOid ELSE d.YearOid END, CASE WHEN $3 = 1 THEN -d.Oid ELSE d.Oid END
   OFFSET ($1 - 1) * $2 LIMIT $2 $$;

-- Transactions (one row a transaction, Id = its document's id); TransactionVisibility: 0 all, 1 not settled, 2 settled
CREATE TABLE IF NOT EXISTS dbo.WS_FKTransactions (Id int NOT NULL, YearId int NOT NULL, DocumentNumber text,
  ValuePln numeric(18,2) NOT NULL DEFAULT 0, ValueCurrency numeric(18,2) NOT NULL DEFAULT 0, ContractorId int, SettlementId int NOT NULL,
  SettlementDate date, PaymentDate date, SettlementValuePln numeric(18,2) NOT NULL DEFAULT 0,
  SettlementValueCurrency numeric(18,2) NOT NULL DEFAULT 0, MarkerId text, SettlementLeftValueValuePln numeric(18,2) NOT NULL DEFAULT 0,
  SettlementLeftValueValueCurrency numeric(18,2) NOT NULL DEFAULT 0, Currency text);

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocuments_RetrieveTransactions(documentnumber text, yearid int, contractor int, transactionissuedate timestamp, transactionvisibility int)
RETURNS TABLE (Id int, DocumentNumber text, ValuePln numeric, ValueCurrency numeric, ContractorId int, ContractorCode text,
  ContractorName text, ContractorNip text, SettlementId int, SettlementDate date, PaymentDate date, SettlementValuePln numeric,
  SettlementValueCurrency numeric, MarkerId text, SettlementLeftValueValuePln numeric, SettlementLeftValueValueCurrency numeric, Currency text)
LANGUAGE sql AS
$$ SELECT t.Id, t.DocumentNumber, t.ValuePln, t.ValueCurrency, t.ContractorId, c.Code, c.Name, c.Nip, t.SettlementId, t.SettlementDate,
     t.PaymentDate, t.SettlementValuePln, t.SettlementValueCurrency, t.MarkerId, t.SettlementLeftValueValuePln,
     t.SettlementLeftValueValueCurrency, t.Currency
   FROM dbo.WS_FKTransactions t LEFT JOIN dbo.WS_FKContractors c ON c.Position = t.ContractorId
   WHERE t.YearId = $2 AND ($1 IS NULL OR t.DocumentNumber = $1) AND ($3 IS NULL OR t.ContractorId = $3)
     AND ($4 IS NULL OR t.SettlementDate <= $4)
     AND ($5 = 0 OR ($5 = 1 AND t.SettlementLeftValueValuePln <> 0) OR ($5 = 2 AND t.SettlementLeftValueValuePln = 0))
   ORDER BY t.Id, t.SettlementDate, t.SettlementId $$;
