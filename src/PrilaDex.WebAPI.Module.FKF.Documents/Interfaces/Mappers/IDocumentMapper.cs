using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Interface.ViewModels;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers
{
    /// <summary>
    /// Interfejs mappera dokumentu FK
    /// </summary>
    public interface IDocumentMapper
    {
        /// <summary>
	    /// Mapuje model domenowy do modelu zewnętrznego
	    /// </summary>
	    /// <param name="model">Model domenowy</param>
	    /// <returns>Model zewnętrzny</returns>
        Document Map(CPDokument model);

        
        /// <summary>
	    /// Mapuje model domenowy do modelu elementu listy dokumentów FKF
	    /// </summary>
	    /// <param name="model">Model domenowy</param>
	    /// <returns>Model zewnętrzny</returns>
        DocumentListElement MapListElement(DocumentListElementModel model);

        /// <summary>
        /// Mapuje listę elementów odczytanych ze źródła do obiektów modelu zewnętrznego elementu listy dokumentów FKF
        /// </summary>
        /// <param name="models">Modele elementów listy dokumentów FKF</param>
        /// <returns>Elementy listy dokumentów FKF wystawczalne do środowiska zewnętrznego</returns>
	    List<DocumentListElement> MapListElement(IEnumerable<DocumentListElementModel> models);


        /// <summary>
        /// Mapuje listę elementów odczytanych ze źródła do obiektów modelu zewnętrznego elementu listy dokumentów FKF
        /// </summary>
        /// <param name="page">Numer strony wyników</param>
        /// <param name="limitPerPage">Ilość wyników na stronie</param>
        /// <param name="orderByType">Sposób w jaki mają zostać posortowane wyniki</param>
        /// <param name="data">Kolekcja danych dokumentów FK</param>
        /// <param name="totalElementCount">Ilość wszystkich elementów</param>
        /// <returns>Elementy listy dokumentów FKF wystawczalne do środowiska zewnętrznego</returns>
        Page<DocumentListElement> MapPagedDocument(int page, int limitPerPage,
            enumOrderByType orderByType,
            IEnumerable<DocumentListElementModel> data, int totalElementCount);
    }
}
