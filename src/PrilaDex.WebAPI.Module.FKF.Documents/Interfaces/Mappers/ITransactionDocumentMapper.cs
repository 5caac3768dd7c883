/*
 * Declares the conversion of a list of DocumentSettlementModel entries into a list of
 * TransactionDocument view models.
 */
using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Transactions;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers
{
    public interface ITransactionDocumentMapper
    {
        List<TransactionDocument> Map(List<DocumentSettlementModel> source);
    }
}
