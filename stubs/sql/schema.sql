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
