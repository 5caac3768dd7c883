using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers
{
    /// <summary>
    /// Interfejs mappera rozrachunku
    /// </summary>
    public interface IDocumentSettlementMapper
    {
        /// <summary>
	    /// Mapuje model domenowy do modelu zewnętrznego
	    /// </summary>
	    /// <param name="model">Model domenowy</param>
	    /// <returns>Model zewnętrzny</returns>
        DocumentSettlement Map(CPRozliczenie model);
        /// <summary>
        /// Produces the list form from a CPRozliczenie argument, while Map returns a single
        /// DocumentSettlement from the same type.
        /// </summary>
        List<DocumentSettlement> MapList(CPRozliczenie settlementModels);
    }
}
