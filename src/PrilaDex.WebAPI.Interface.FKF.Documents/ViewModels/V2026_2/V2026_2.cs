/*
 * Extends the business-terms issue request with an optional buyer-or-seller contractor position
 * and a KSeF number and issue date.
 */
using System;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Business;

namespace PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_2
{
    public class BusinessDocumentIssueV2026_2Request : BusinessDocumentIssue
    {
        public int? BuyerOrSellerContractorPosition { get; set; }
        public string NumberKSeF { get; set; }
        public DateTime? IssueDateKSeF { get; set; }
    }
}
