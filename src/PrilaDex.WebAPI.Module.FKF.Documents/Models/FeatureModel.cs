/*
 * Read model for a feature within a year: its name, its description and a flag for buffer-only
 * use.
 */
using PrilaDex.WebAPI.DAL;
using PrilaDex.WebAPI.DAL.Attributes;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Models
{
    [ClassDefinition(TableName = "WS_FKFeatures")]
    public class FeatureModel : IReadModel
    {
        public int Oid { get; set; }
        public int YearOid { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool BufferOnly { get; set; }
    }
}
