using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers
{
    /// <summary>
    /// Interfejs mappera transakcji walutowych
    /// </summary>
    public interface IDocumentTransactionMapper
    {
        /// <summary>
	    /// Mapuje model domenowy do modelu zewnętrznego
	    /// </summary>
	    /// <param name="model">Model domenowy</param>
	    /// <returns>Model zewnętrzny</returns>
        DocumentTransaction Map(CPTransakcja model);
        /// <summary>
        /// Produces the list form from a CPTransakcja argument, while Map returns a single
        /// DocumentTransaction from the same type.
        /// </summary>
        List<DocumentTransaction> MapList(CPTransakcja transactionModels);
    }
}
