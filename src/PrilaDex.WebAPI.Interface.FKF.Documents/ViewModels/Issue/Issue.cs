/*
 * Describes the numeric account address used by issue records: a synthetic number and five
 * analytic levels. Each level is a non-nullable int that reads 0 when omitted.
 */
namespace PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue
{
    public class DocumentRecordAccountIssue
    {
        public int Synthetic { get; set; }
        public int Analytic1 { get; set; }
        public int Analytic2 { get; set; }
        public int Analytic3 { get; set; }
        public int Analytic4 { get; set; }
        public int Analytic5 { get; set; }
    }
}
