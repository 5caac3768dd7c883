/*
 * Read model for a document type setting: its code, content text, JPK_V7 attribute, period types
 * for the document and the VAT registry, and its features.
 */
using PrilaDex.WebAPI.DAL;
using PrilaDex.WebAPI.DAL.Attributes;
using PrilaDex.WebAPI.Interface.Enums;
using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.Enums.FKConfigurator;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Models
{
    [ClassDefinition(TableName = "WS_FkSettings")]
    public class BusinessObjectDocumentTypeModel : IReadModel
    {
        public int Oid { get; set; }
        public string Code { get; set; }
        public string Content { get; set; }
        public enumJPK_V7DocumentAttribute JPK_V7DocumentAttribute { get; set; }
        public SettingPeriodType DocumentPeriodType { get; set; }
        public SettingPeriodType VatRegistryPeriodType { get; set; }
        public string Feature { get; set; }
        public string DocumentFeatureForVerification { get; set; }
        /// <summary>
        /// Nullable, so a type without a transaction marker reads as null rather than zero.
        /// </summary>
        public int? TransactionMarker { get; set; }
        /// <summary>
        /// Starts empty, so a type with no VAT registries is never null.
        /// </summary>
        public List<BusinessObjectDocumentTypeVatRegistryModel> VatRegistries { get; set; } = new List<BusinessObjectDocumentTypeVatRegistryModel>();
    }
}
