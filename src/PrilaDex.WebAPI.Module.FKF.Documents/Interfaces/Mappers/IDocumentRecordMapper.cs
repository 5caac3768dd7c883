using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers
{
    /// <summary>
    /// Interfejs mappera zapisu dokumentu FK
    /// </summary>
    public interface IDocumentRecordMapper
    {
        /// <summary>
	    /// Mapuje model domenowy do modelu zewnętrznego
	    /// </summary>
	    /// <param name="model">Model domenowy</param>
	    /// <returns>Model zewnętrzny</returns>
        DocumentRecord Map(CPZapis model);
        /// <summary>
        /// Produces the list form from a CPZapis argument, while Map returns a single
        /// DocumentRecord from the same type.
        /// </summary>
        List<DocumentRecord> MapList(CPZapis recordModels);
    }
}
