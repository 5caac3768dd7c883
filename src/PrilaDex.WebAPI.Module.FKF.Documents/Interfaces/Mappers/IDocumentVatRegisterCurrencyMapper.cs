using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers
{
    /// <summary>
    /// Interfejs mappera podsumowania kwoty ewidencji VAT
    /// </summary>
    public interface IDocumentVatRegisterCurrencyMapper
    {
        /// <summary>
	    /// Mapuje model domenowy do modelu zewnętrznego
	    /// </summary>
	    /// <param name="pozycjaVat">Model domenowy</param>
	    /// <returns>Model zewnętrzny</returns>
        DocumentVatRegisterCurrency Map(CPPozycjaVAT pozycjaVat);
    }
}
