/*
 * Read model for document information: its id, a Guid, name, number, type code, character as text
 * and the source enum.
 */
using PrilaDex.WebAPI.DAL;
using PrilaDex.WebAPI.DAL.Attributes;
using PrilaDex.WebAPI.Interface.Enums;
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Models
{
    [ClassDefinition(TableName = "WS_FKDocumentInformation")]
    public class FkDocumentInformationModel : IReadModel
    {
        public int Oid { get; set; }

        public Guid UID { get; set; }

        public string DocumentName { get; set; }

        public string DocumentNumber { get; set; }

        public string DocumentTypeCode { get; set; }

        public string DocumentCharacter { get; set; }
        
        public enumDocumentSource DocumentSource { get; set; } 
 
    }

}
