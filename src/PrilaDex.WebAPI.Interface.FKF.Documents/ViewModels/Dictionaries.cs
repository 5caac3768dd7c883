/*
 * Holds the flat shapes returned by list and dictionary queries: a summary row for a document, a
 * document type, and a document or record feature. Each carries YearId next to Id, which matches
 * the controller getters that take a yearId.
 */
using System;
using PrilaDex.WebAPI.Interface.Enums;

namespace PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels
{
    /// <summary>
    /// This is a reduced form of Document; the records, registers and other collections are left
    /// out.
    /// </summary>
    public class DocumentListElement
    {
        public int Id { get; set; }
        public int YearId { get; set; }
        public enumDocumentSource Source { get; set; }
        public string DocumentNumber { get; set; }
        public string TypeCode { get; set; }
        public int NumberInSeries { get; set; }
        public string Content { get; set; }
        public DateTime? DocumentDate { get; set; }
        public DateTime? PeriodDate { get; set; }
        public DateTime? OperationDate { get; set; }
        public DateTime? IssueDate { get; set; }
        public DateTime? ReceiptDate { get; set; }
        /// <summary>
        /// ContractorPosition is nullable, so a document without a contractor still fits this
        /// shape.
        /// </summary>
        public int? ContractorPosition { get; set; }
        public decimal Value { get; set; }
        /// <summary>
        /// Value and ValuePLN are kept apart, so a document in another currency reports both its
        /// own amount and the PLN amount.
        /// </summary>
        public decimal ValuePLN { get; set; }
        public string Currency { get; set; }
    }

    public class DocumentType
    {
        public int Id { get; set; }
        public int YearId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Character is an enum, so a type's kind is returned as one fixed value rather than as
        /// text.
        /// </summary>
        public enumFKDocumentCharacter Character { get; set; }
    }

    public class Feature
    {
        public int Id { get; set; }
        public int YearId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool BufferOnly { get; set; }
    }
}
