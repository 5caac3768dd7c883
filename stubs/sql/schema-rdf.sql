-- The FK database's RDF part as PostgreSQL (stand-in for the FK SQL Server database): the FK documents' information
-- the module reads, the RDF documents (one per FK document, by its UID), their links and attachments, and the
-- dbo.essp_WS_FKDocumentRdf_* procedures. A link is known by its URL (CRC), an attachment by its file name: AddNew
-- adds one (a second with the same key is an error), Update sets it or adds it when the document has none such.
SET client_min_messages = warning;

CREATE TABLE IF NOT EXISTS dbo.WS_FKDocumentInformation (Id int NOT NULL, YearId int NOT NULL, UID uuid NOT NULL UNIQUE,
  Name text, Number text, TypeCode text, "Character" text, Source int NOT NULL, PRIMARY KEY (Id, YearId));
CREATE TABLE IF NOT EXISTS dbo.WS_FKRdfDocuments (Id serial PRIMARY KEY, DocumentId int NOT NULL, FkDocumentGuid uuid NOT NULL UNIQUE,
  FkDocumentName text NOT NULL, FkDocumentTypeCode text, FkDocumentNumber text, FkDocumentCharacter text,
  UserId int NOT NULL, ClientName text NOT NULL, Created timestamp NOT NULL DEFAULT now());
CREATE TABLE IF NOT EXISTS dbo.WS_FKRdfDocumentLinks (Id serial PRIMARY KEY, RdfDocumentId int NOT NULL REFERENCES dbo.WS_FKRdfDocuments,
  Content bytea NOT NULL, CRC text NOT NULL, Description text, UserId int NOT NULL, ClientName text NOT NULL,
  Modified timestamp NOT NULL DEFAULT now(), UNIQUE (RdfDocumentId, CRC));
CREATE TABLE IF NOT EXISTS dbo.WS_FKRdfDocumentAttachments (Id serial PRIMARY KEY, RdfDocumentId int NOT NULL REFERENCES dbo.WS_FKRdfDocuments,
  FileName text NOT NULL, Content bytea NOT NULL, CRC text NOT NULL, Description text, UserId int NOT NULL, ClientName text NOT NULL,
  Modified timestamp NOT NULL DEFAULT now(), UNIQUE (RdfDocumentId, FileName));

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocumentRdf_RetrieveDocumentInformationByIdAndYear(DocumentId int, DocumentYearId int)
RETURNS TABLE (Oid int, UID uuid, DocumentName text, DocumentNumber text, DocumentTypeCode text, DocumentCharacter text, DocumentSource int)
LANGUAGE sql AS
$$ SELECT i.Id, i.UID, i.Name, i.Number, i.TypeCode, i."Character", i.Source FROM dbo.WS_FKDocumentInformation i
   WHERE i.Id = $1 AND i.YearId = $2 $$;

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocumentRdf_RetrieveByFkDocumentGuid(FkDocumentGuid uuid) RETURNS int LANGUAGE sql AS
$$ SELECT coalesce((SELECT r.Id FROM dbo.WS_FKRdfDocuments r WHERE r.FkDocumentGuid = $1), 0) $$;

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocumentRdf_AddNew(DocumentId int, UserId int, ClientName text, FkDocumentGuid uuid,
  FkDocumentName text, FkDocumentTypeCode text, FkDocumentNumber text, FkDocumentCharacter text) RETURNS int LANGUAGE sql AS
$$ INSERT INTO dbo.WS_FKRdfDocuments (DocumentId, UserId, ClientName, FkDocumentGuid, FkDocumentName, FkDocumentTypeCode, FkDocumentNumber, FkDocumentCharacter)
   VALUES ($1, $2, $3, $4, $5, $6, $7, $8) RETURNING Id $$;

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocumentRdf_AddNewLink(RdfDocumentId int, Content bytea, CRC text, LinkDescription text,
  UserId int, ClientName text) RETURNS void LANGUAGE sql AS
$$ INSERT INTO dbo.WS_FKRdfDocumentLinks (RdfDocumentId, Content, CRC, Description, UserId, ClientName) VALUES ($1, $2, $3, $4, $5, $6) $$;

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocumentRdf_UpdateLink(RdfDocumentId int, Content bytea, CRC text, LinkDescription text,
  UserId int, ClientName text) RETURNS void LANGUAGE sql AS
$$ INSERT INTO dbo.WS_FKRdfDocumentLinks (RdfDocumentId, Content, CRC, Description, UserId, ClientName) VALUES ($1, $2, $3, $4, $5, $6)
   ON CONFLICT (RdfDocumentId, CRC) DO UPDATE SET Content = $2, Description = $4, UserId = $5, ClientName = $6, Modified = now() $$;

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocumentRdf_AddNewAttachment(RdfDocumentId int, Content bytea, CRC text, FileName text,
  AttachmentDescription text, UserId int, ClientName text) RETURNS void LANGUAGE sql AS
$$ INSERT INTO dbo.WS_FKRdfDocumentAttachments (RdfDocumentId, Content, CRC, FileName, Description, UserId, ClientName)
   VALUES ($1, $2, $3, $4, $5, $6, $7) $$;

CREATE OR REPLACE FUNCTION dbo.essp_WS_FKDocumentRdf_UpdateAttachment(RdfDocumentId int, Content bytea, CRC text, FileName text,
  AttachmentDescription text, UserId int, ClientName text) RETURNS void LANGUAGE sql AS
$$ INSERT INTO dbo.WS_FKRdfDocumentAttachments (RdfDocumentId, Content, CRC, FileName, Description, UserId, ClientName)
   VALUES ($1, $2, $3, $4, $5, $6, $7)
   ON CONFLICT (RdfDocumentId, FileName) DO UPDATE SET Content = $2, CRC = $3, Description = $5, UserId = $6, ClientName = $7, Modified = now() $$;
