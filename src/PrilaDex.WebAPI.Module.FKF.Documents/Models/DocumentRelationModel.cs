/*
 * Row shape of the document relation lookup: id, year, number and a non-nullable document date.
 */
using PrilaDex.WebAPI.DAL;
using PrilaDex.WebAPI.DAL.Attributes;
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Models
{
    [ClassDefinition(TableName = "WS_FKDocuments")]
    public class DocumentRelationModel : IReadModel
    {
        public int Oid { get; set; }

        public int YearOid { get; set; }

        public string DocumentNumber { get; set; }

        public DateTime DocumentDate { get; set; }
    }
}
