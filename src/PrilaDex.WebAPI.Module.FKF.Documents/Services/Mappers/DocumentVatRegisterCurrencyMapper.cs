/*
 * Builds a VAT-register currency DTO from one VAT entry, reading the currency name, rate, table
 * date and table id by field name through the entry's indexer.
 */
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services.Mappers
{
    public class DocumentVatRegisterCurrencyMapper : IDocumentVatRegisterCurrencyMapper
    {
        #region Metody publiczne
        /// <summary>
        /// Mapuje pozycję VAT na DTO pozycji VAT rejestru waluty
        /// </summary>
        /// <param name="pozycjaVat">Pozycja VAT</param>
        /// <returns>DTO pozycji VAT rejestru waluty</returns>
        public DocumentVatRegisterCurrency Map(CPPozycjaVAT pozycjaVat)
        {
            // Only the rate is converted: Convert.ToDecimal gives 0 for null and parses text with
            // the current culture, throwing on non-numeric text.
            return new DocumentVatRegisterCurrency()
            {
                Currency = pozycjaVat["Nazwa"],
                CurrencyRate = Convert.ToDecimal(pozycjaVat["Wartosc"]),
                CurrencyRateTableDate = pozycjaVat["Data"],
                CurrencyRateTableId = pozycjaVat["ExtId"]
            };
        }
        #endregion
    }
}
