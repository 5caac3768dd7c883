/*
 * Minimal read model naming the WS_FKDocuments table; the document adapter is built on it.
 */
using PrilaDex.WebAPI.DAL;
using PrilaDex.WebAPI.DAL.Attributes;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Models
{
    [ClassDefinition(TableName = "WS_FKDocuments")]
    public class DocumentModel : IReadModel
    {
        public int Oid { get; set; }
    }
}
