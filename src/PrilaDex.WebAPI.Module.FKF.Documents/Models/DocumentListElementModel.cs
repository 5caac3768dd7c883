/*
 * Row shape returned by the adapter's list and paged queries: identity, year, source, number and
 * type, the dates, the contractor, the amounts and the currency.
 */
using System;
using PrilaDex.WebAPI.DAL;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Models
{
    public class DocumentListElementModel : IReadModel
    {
        public int Oid { get; set; }

        public int YearOid { get; set; }

        public int Source { get; set; }

        public string DocumentNumber { get; set; }

        public string TypeCode { get; set; }

        public int NumberInSeries { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// All five dates are nullable, so a row without a given date can be represented as null.
        /// </summary>
        public DateTime? DocumentDate { get; set; }

        public DateTime? PeriodDate { get; set; }

        public DateTime? OperationDate { get; set; }

        public DateTime? IssueDate { get; set; }

        public DateTime? ReceiptDate { get; set; }

        public int? ContractorPosition { get; set; }

        public decimal Value { get; set; }

        public decimal ValuePLN { get; set; }

        public string Currency { get; set; }
    }
}
