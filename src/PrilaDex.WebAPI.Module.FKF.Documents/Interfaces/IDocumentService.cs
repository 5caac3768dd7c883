using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Common.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Transactions;
using PrilaDex.WebAPI.Interface.ViewModels;
using PrilaDex.WebAPI.Module.FKF.Common.Helpers;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces
{
    /// <summary>
    /// Read and issue operations for documents. A single document is always addressed by a
    /// DocumentIdentifier, which pairs an id with a year, so an id alone does not identify one.
    /// SaveNew and Validate are overloaded once per issue type: custom, simple, sale invoice and
    /// purchase invoice. C# picks the overload from the argument's static type, so callers must
    /// pass the exact issue class. The controller hands the identifier returned by SaveNew straight
    /// to GetDocumentV2 to build its response. An implementation must therefore make the saved
    /// document readable by that identifier as soon as SaveNew returns. Validate returns warnings
    /// as DocumentMessage items rather than throwing for them. Dictionary reads such as features,
    /// document types and markers each come in a form without a year and one taking yearId.
    /// </summary>
    public interface IDocumentService
    {
        /// <summary>
        /// Pobranie wszystkich danych wybranego dokumentu
        /// </summary>
        /// <param name="documentIdentifier">Identyfikator dokumentu i roku</param>
        Document GetDocument(DocumentIdentifier documentIdentifier);

        /// <summary>
        /// Pobranie wszystkich danych wybranego dokumentu
        /// </summary>
        /// <param name="documentIdentifier">Identyfikator dokumentu i roku</param>
        DocumentV2 GetDocumentV2(DocumentIdentifier documentIdentifier);

        /// <summary>
        /// Pobranie charakterystycznych dla listy danych wszystkich dokumentów w wybranym / bieżącym roku dla wszystkich źródeł FKF 
        /// </summary>
        List<DocumentListElement> GetDocumentList();

        /// <summary>
        /// Pobranie charakterystycznych dla listy danych wszystkich dokumentów z wybranego przedziału: rok, dzień rozpoczęcia, dzień zakończenia.
        /// Wyszukiwanie może zostać dodatkowo zawężone o wybrane źródło dokumentów FKF, a także bierze pod uwagę teksty zawarte w dokumentach.
        /// </summary>
        /// <param name="yearId">Identyfikator roku</param>
        /// <param name="source">Źródło dokumentów FKF</param>
        /// <param name="dateFrom">Początek przedziału dni</param>
        /// <param name="dateTo">Koniec przedziału dni</param>
        List<DocumentListElement> GetDocumentList(int yearId, enumDocumentSource source, System.DateTime dateFrom, System.DateTime dateTo);

        /// <summary>
        /// Pobranie charakterystycznych dla listy danych wszystkich dokumentów z wybranego przedziału: rok, dzień rozpoczęcia, dzień zakończenia.
        /// Wyszukiwanie może zostać dodatkowo zawężone o wybrane źródło dokumentów FKF, a także bierze pod uwagę teksty zawarte w dokumentach.
        /// </summary>
        /// <param name="yearId">Identyfikator roku</param>
        /// <param name="source">Źródło dokumentów FKF</param>
        /// <param name="contractorPosition">Pozycja kontrahenta</param>
        /// <param name="dateFrom">Początek przedziału dni</param>
        /// <param name="dateTo">Koniec przedziału dni</param>
        List<DocumentListElement> GetDocumentListByContractorPosition(int yearId, enumDocumentSource source, int contractorPosition, System.DateTime dateFrom, System.DateTime dateTo);

        /// <summary>
        /// Dodanie nowego dokumentu.
        /// </summary>
        /// <param name="documentIssue">Dokument do dodania.</param>
        /// <returns>Odpowiedź z ustawionym identyfikatorem na HTTP.</returns>
        DocumentIdentifier SaveNew(DocumentIssue documentIssue);

        /// <summary>
        /// Dodanie nowego dokumentu prostego.
        /// </summary>
        /// <param name="documentIssue">Dokument do dodania.</param>
        /// <returns>Odpowiedź z ustawionym identyfikatorem na HTTP.</returns>
        DocumentIdentifier SaveNew(Interface.FKF.Documents.ViewModels.Issue.Simple.DocumentIssue documentIssue);

        /// <summary>
        /// Dodanie nowego dokumentu prostego do sprzedaży.
        /// </summary>
        /// <param name="documentIssue">Dokument do dodania.</param>
        /// <returns>Odpowiedź z ustawionym identyfikatorem na HTTP.</returns>
        DocumentIdentifier SaveNew(Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentIssue documentIssue);

        /// <summary>
        /// Dodanie nowego dokumentu prostego do zakupu..
        /// </summary>
        /// <param name="documentIssue">Dokument do dodania.</param>
        /// <returns>Odpowiedź z ustawionym identyfikatorem na HTTP.</returns>
        DocumentIdentifier SaveNew(Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentIssue documentIssue);

        /// <summary>
        /// Weryfikuje dokument w ramach zapisu.
        /// </summary>
        /// <param name="documentIssue">Dokument do weryfikacji.</param>
        /// <returns>Lista ostrzeżeń automatycznie powstałych w wyniku sprawdzenia dokumentu.</returns>
        List<DocumentMessage> Validate(DocumentIssue documentIssue);

        /// <summary>
        /// Weryfikuje dokument w ramach zapisu.
        /// </summary>
        /// <param name="documentIssue">Dokument do weryfikacji.</param>
        /// <returns>Lista ostrzeżeń automatycznie powstałych w wyniku sprawdzenia dokumentu.</returns>
        List<DocumentMessage> Validate(Interface.FKF.Documents.ViewModels.Issue.Simple.DocumentIssue documentIssue);

        /// <summary>
        /// Weryfikuje dokument w ramach zapisu.
        /// </summary>
        /// <param name="documentIssue">Dokument do weryfikacji.</param>
        /// <returns>Lista ostrzeżeń automatycznie powstałych w wyniku sprawdzenia dokumentu.</returns>
        List<DocumentMessage> Validate(Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentIssue documentIssue);

        /// <summary>
        /// Weryfikuje dokument w ramach zapisu.
        /// </summary>
        /// <param name="documentIssue">Dokument do weryfikacji.</param>
        /// <returns>Lista ostrzeżeń automatycznie powstałych w wyniku sprawdzenia dokumentu.</returns>
        List<DocumentMessage> Validate(Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentIssue documentIssue);

        /// <summary>
        /// Odczytuje dane cech słownika dokumentów FKF.
        /// </summary>
        /// <returns>Słownik cech dokumentów FKF.</returns>
        List<Feature> GetDocumentFeatures();

        /// <summary>
        /// Odczytuje dane cech słownika dokumentów FKF za podany identyfikator roku.
        /// </summary>
        /// <param name="yearId">Identyfikator roku.</param>
        /// <returns>Słownik cech dokumentów FKF.</returns>
        List<Feature> GetDocumentFeatures(int yearId);

        /// <summary>
        /// Odczytuje dane cech słownika dokumentów FK
        /// </summary>
        /// <returns>Słownik cech dokumentów FK</returns>
        List<Feature> GetDocumentRecordFeatures();

        /// <summary>
        /// Odczytuje dane cech słownika dokumentów FK za podany identyfikator roku
        /// </summary>
        /// <param name="yearId">Identyfikator roku</param>
        /// <returns>Słownik cech dokumentów FK</returns>
        List<Feature> GetDocumentRecordFeatures(int yearId);


        /// <summary>
        /// Odczytuje dane słownika typów dokumentów FKF
        /// </summary>
        /// <returns>Słownik typów dokumentów FKF</returns>
        List<DocumentType> GetDocumentTypes();

        /// <summary>
        /// Odczytuje dane słownika typów dokumentów FKF
        /// </summary>
        /// <param name="yearId">Identyfikator roku</param>
        /// <returns>Słownik typów dokumentów FKF za podany identyfikator roku</returns>
        List<DocumentType> GetDocumentTypes(int yearId);

        /// <summary>
        /// Pobiera wszystkie wartości słownika znaczników dokumentów
        /// </summary>
        List<Marker> GetMarkers();

        /// <summary>
        /// Pobiera wszystkie wartości słownika znaczników transakcji
        /// </summary>
        List<Marker> GetTransactionMarkers();

        /// <summary>
        /// Pobiera stronicowaną listę dokumentów
        /// </summary>
        Page<DocumentListElement> GetPagedDocument(int page, int limitPerPage,
            enumOrderByType orderByType);
		
        /// <summary>
        /// Returns the transactions of documents selected by the given filter, as
        /// TransactionDocument items.
        /// </summary>
        List<TransactionDocument> GetDocumentTransactions(FilterDocumentTransactions filterDocumentTransactions);
    }
}
