/*
 * Turns flat settlement rows into transaction documents: rows are grouped by document Id, each row
 * becomes one Transaction under its document, and the document's amounts are totals of those
 * transactions. Groups and their transactions keep the order in which they first appear in the
 * source list.
 */
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Transactions;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;
using System.Collections.Generic;
using System.Linq;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services.Mappers
{
    public class TransactionDocumentMapper : ITransactionDocumentMapper
    {
        public List<TransactionDocument> Map(List<DocumentSettlementModel> source)
        {
            var documents = new List<TransactionDocument>();
            var list = source.GroupBy(x => x.Id);

            foreach (var groupDocumentTransaction in list)
            {
                var document = new TransactionDocument();

                foreach (var transaction in groupDocumentTransaction)
                {
                    // These header fields are rewritten on every row of the group, so the values
                    // from the group's last row are the ones kept.
                    document.Code = transaction.DocumentNumber;
                    document.ContractorId = transaction.ContractorId;
                    document.ContractorCode = transaction.ContractorCode;
                    document.ContractorName = transaction.ContractorName;
                    document.ContractorNip = transaction.ContractorNip;

                    var docTransaction = new Interface.FKF.Documents.ViewModels.Transactions.Transaction();
                    docTransaction.MaturityDate = transaction.SettlementDate;
                    docTransaction.PaymentDate = transaction.PaymentDate;
                    docTransaction.ValuePln = transaction.SettlementValuePln;
                    docTransaction.Value = transaction.SettlementValueCurrency;
                    docTransaction.Currency = transaction.Currency;
                    docTransaction.LeftToSettledValuePln = transaction.SettlementLeftValueValuePln;
                    docTransaction.LeftToSettledValue = transaction.SettlementLeftValueValueCurrency;
                    // The settled amount is derived rather than read: total minus what is left,
                    // e.g. a value of 100 PLN with 30 left gives 70 settled.
                    docTransaction.SettledValuePln = docTransaction.ValuePln - docTransaction.LeftToSettledValuePln;
                    docTransaction.SettledValue = docTransaction.Value - docTransaction.LeftToSettledValue;

                    // MarkerId is set only when the text parses as an integer; empty or
                    // non-numeric markers leave the property at its default.
                    if (!string.IsNullOrEmpty(transaction.MarkerId) && int.TryParse(transaction.MarkerId, out int id))
                    {
                        docTransaction.MarkerId = id;
                    }

                    document.Transactions.Add(docTransaction);
                }

                // Document totals are sums of the transactions built above, kept separately for
                // PLN and for the original currency.
                document.ValuePln = document.Transactions.Sum(x => x.ValuePln);
                document.Value = document.Transactions.Sum(x => x.Value);
                document.SettledValuePln = document.Transactions.Sum(x => x.SettledValuePln);
                document.SettledValue = document.Transactions.Sum(x => x.SettledValue);
                document.LeftToSettledValuePln = document.Transactions.Sum(x => x.LeftToSettledValuePln);
                document.LeftToSettledValue = document.Transactions.Sum(x => x.LeftToSettledValue);

                documents.Add(document);

            }

            return documents;
        }
    }
}
