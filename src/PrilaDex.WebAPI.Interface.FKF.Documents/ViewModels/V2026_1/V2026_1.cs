/*
 * Holds the types for API version V2026_1. The response and custom-issue types add nothing to
 * their bases. The sale and purchase issue requests add a buyer-or-seller contractor position and
 * a KSeF number and issue date.
 */
using System;

namespace PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1
{
    public class DocumentV2026_1Response : Document
    {
    }

    public class CustomDocumentIssueV2026_1Request : Issue.Custom.DocumentIssue
    {
    }

    public class SaleDocumentIssueV2026_1Request : Issue.SaleInvoice.DocumentIssue
    {
        /// <summary>
        /// The Custom base already has these three fields, so only the sale and purchase requests
        /// add them.
        /// </summary>
        public int? BuyerOrSellerContractorPosition { get; set; }
        public string NumberKSeF { get; set; }
        public DateTime? IssueDateKSeF { get; set; }
    }

    public class PurchaseDocumentIssueV2026_1Request : Issue.PurchaseInvoice.DocumentIssue
    {
        public int? BuyerOrSellerContractorPosition { get; set; }
        public string NumberKSeF { get; set; }
        public DateTime? IssueDateKSeF { get; set; }
    }
}
