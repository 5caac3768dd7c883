/*
 * Read model for an accounting scheme: its id, its code and its position rows. Positions starts as
 * an empty list, so a scheme with no rows iterates as empty rather than null.
 */
using PrilaDex.WebAPI.DAL;
using PrilaDex.WebAPI.DAL.Attributes;
using System.Collections.Generic;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Models
{
    [ClassDefinition(TableName = "WS_FkSettings")]
    public class BusinessObjectAccountingSchemeModel : IReadModel
    {
        public int Oid { get; set; }
        public string Code { get; set; }
        public List<BusinessObjectAccountingSchemePositionModel> Positions { get; set; } = new List<BusinessObjectAccountingSchemePositionModel>();
    }
}
