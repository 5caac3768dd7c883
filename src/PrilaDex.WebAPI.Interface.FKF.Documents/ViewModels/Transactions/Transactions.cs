/*
 * Defines the filter and result shapes for transaction queries. FilterDocumentTransactions is the
 * argument of GetDocumentTransactions, and TransactionDocument groups one document's transactions
 * with totals. Every amount appears as a total, a settled part and a part left to settle, each in
 * document currency and in PLN. TransactionDocument starts Transactions as an empty list rather
 * than null.
 */
using System;
using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.Enums;

namespace PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Transactions
{
    public class FilterDocumentTransactions
    {
        /// <summary>
        /// YearId is a required int, while the other criteria are optional.
        /// </summary>
        public int YearId { get; set; }
        public string DocumentNumber { get; set; }
        public string ContractorCode { get; set; }
        /// <summary>
        /// A contractor can be picked by code, position or NIP; all three are optional.
        /// </summary>
        public int? ContractorPosition { get; set; }
        public string ContractorNip { get; set; }
        public DateTime? MaturityDate { get; set; }
        /// <summary>
        /// TransactionVisibility is non-nullable and takes the enum's zero value when omitted.
        /// </summary>
        public enumTransactionVisibility TransactionVisibility { get; set; }
    }

    public class TransactionDocument
    {
        public string Code { get; set; }
        public int ContractorId { get; set; }
        public string ContractorCode { get; set; }
        public string ContractorName { get; set; }
        public string ContractorNip { get; set; }
        public decimal ValuePln { get; set; }
        public decimal Value { get; set; }
        public decimal SettledValuePln { get; set; }
        public decimal SettledValue { get; set; }
        public decimal LeftToSettledValuePln { get; set; }
        public decimal LeftToSettledValue { get; set; }
        /// <summary>
        /// The initializer lets a caller add transactions without first creating the list.
        /// </summary>
        public List<Transaction> Transactions { get; set; } = new List<Transaction>();
    }

    public class Transaction
    {
        /// <summary>
        /// Both dates are non-nullable here, unlike the nullable MaturityDate of the read model's
        /// transactions.
        /// </summary>
        public DateTime MaturityDate { get; set; }
        public DateTime PaymentDate { get; set; }
        public string Currency { get; set; }
        public decimal ValuePln { get; set; }
        public decimal Value { get; set; }
        public decimal SettledValuePln { get; set; }
        public decimal SettledValue { get; set; }
        public decimal LeftToSettledValuePln { get; set; }
        public decimal LeftToSettledValue { get; set; }
        /// <summary>
        /// MarkerId is nullable, so a transaction may carry no marker.
        /// </summary>
        public int? MarkerId { get; set; }
    }
}
