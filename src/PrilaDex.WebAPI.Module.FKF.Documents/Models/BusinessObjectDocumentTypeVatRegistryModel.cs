/*
 * Links a document type to a VAT registry by their ids, with its own position type and multiplier.
 */
using PrilaDex.WebAPI.DAL;
using PrilaDex.WebAPI.DAL.Attributes;
using PrilaDex.WebAPI.Interface.Enums;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Models
{
    [ClassDefinition(TableName = "WS_FkSettings")]
    public class BusinessObjectDocumentTypeVatRegistryModel : IReadModel
    {
        public int Oid { get; set; }
        public int DocumentTypeId { get; set; }
        public int VatRegistryId { get; set; }
        public enumAccountingSchemePositionType PositionType { get; set; }
        public decimal Multiplier { get; set; }
    }
}
