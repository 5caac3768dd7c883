/*
 * One position of an accounting scheme. It holds the side, kind, order number, account, parallel
 * write mode, position type and multiplier, under the same WS_FkSettings class definition as the
 * scheme itself.
 */
using PrilaDex.WebAPI.DAL;
using PrilaDex.WebAPI.DAL.Attributes;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.Enums.FKConfigurator;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Models
{
    [ClassDefinition(TableName = "WS_FkSettings")]
    public class BusinessObjectAccountingSchemePositionModel : IReadModel
    {
        public int Oid { get; set; }
        public SettingSide Side { get; set; }
        public SettingKind Kind { get; set; }
        public int Position { get; set; }
        public int AccountingSchemeId { get; set; }
        public string Description { get; set; }
        public string AccountNumber { get; set; }
        public ParallelWriteMode ParallelWriteMode { get; set; }
        public enumAccountingSchemePositionType PositionType { get; set; }
        public decimal Multiplier { get; set; }
        /// <summary>
        /// Ten dimension slots numbered 01 to 10, in the same two-digit form used in the Wymiaru
        /// texts of the dimension exceptions.
        /// </summary>
        public string Dimension01 { get; set; }
        public string Dimension02 { get; set; }
        public string Dimension03 { get; set; }
        public string Dimension04 { get; set; }
        public string Dimension05 { get; set; }
        public string Dimension06 { get; set; }
        public string Dimension07 { get; set; }
        public string Dimension08 { get; set; }
        public string Dimension09 { get; set; }
        public string Dimension10 { get; set; }
    }
}
