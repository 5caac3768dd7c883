/*
 * Row shape of the transactions query: the document, its contractor, one settlement with its dates
 * and values, and the amounts still left in PLN and in currency. It has no class definition
 * attribute and does not implement IReadModel.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Models
{
    public class DocumentSettlementModel
    {
        public int Id { get; set; }

        public string DocumentNumber { get; set; }

        public decimal ValuePln { get; set; }

        public decimal ValueCurrency { get; set; }

        public int ContractorId { get; set; }

        public string ContractorCode { get; set; }

        public string ContractorName { get; set; }

        public string ContractorNip { get; set; }

        public int SettlementId { get; set; }

        public DateTime SettlementDate { get; set; }

        public DateTime PaymentDate { get; set; }

        public decimal SettlementValuePln { get; set; }

        public decimal SettlementValueCurrency { get; set; }

        /// <summary>
        /// MarkerId is a string here, unlike the int TransactionMarker on document types.
        /// </summary>
        public string MarkerId { get; set; }

        public decimal SettlementLeftValueValuePln { get; set; }

        public decimal SettlementLeftValueValueCurrency { get; set; }

        public string Currency { get; set; }
    }
}
