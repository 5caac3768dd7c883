/*
 * Reads, lists, validates and saves accounting documents kept in a year's buffer, and serves
 * lookup lists such as document types, features and markers. Simple reads check that the year
 * exists through yearDataAdapter, then query a data adapter and pass the rows to a mapper. Full
 * document reads and every save or validation run inside itgConnectionPool.PerformAction, where a
 * document object is opened for the year, filled or loaded, validated, and for saves inserted.
 * Each issue kind has a SaveNew and Validate pair that hands off to a saveOrValidate overload with
 * an onlyValidate flag. Pre-checks collect errors on the inherited ModelState and throw
 * ModelStateIsInvalidException before any connection work, and every wrapper is disposed in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AutoMapper;
using Unity;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;
using PrilaDex.WebAPI.ITGConnection.Interfaces;
using PrilaDex.WebAPI.Base.ExtensionMethods;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.ViewModels;
using PrilaDex.WebAPI.Module.FKF.Common.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Common.Helpers;
using PrilaDex.WebAPI.Module.FKF.Common.Interfaces.Mappers;
using PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;
using PrilaDex.WebAPI.Interface.FKF.Enums;
using PrilaDex.WebAPI.Interface.FKF.Common.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Predefined;
using PrilaDex.WebAPI.Module.FKF.Common.Models;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Transactions;
using Lorvomex.WebApi.Domain.Interfaces;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services;

public partial class DocumentService : FKValidationService, IDocumentService
{
    private readonly IUnityContainer unityContainer;
    /// <summary>
    /// Every full read or write of a document goes through PerformAction on this pool, which
    /// supplies the service object used to create document wrappers and error queues.
    /// </summary>
    private readonly IItgConnectionPool itgConnectionPool;
    /// <summary>
    /// Adapters are wrapped in Lazy, so each is only built when a method first reads .Value; a
    /// method that throws on an earlier check never builds the adapters it would have used later.
    /// </summary>
    private readonly Lazy<DocumentDataAdapter> documentDataAdapter;
    private readonly Lazy<FeatureDataAdapter> featureDataAdapter;
    private readonly Lazy<DocumentTypeDataAdapter> documentTypeDataAdapter;
    private readonly Lazy<CurrencyTableDataAdapter> currencyTableDataAdapter;
    private readonly Lazy<YearDataAdapter> yearDataAdapter;
    private readonly Lazy<IsExistDataAdapter> isExistDataAdapter;
    /// <summary>
    /// Turns loaded document wrappers and adapter list models into the view models returned to
    /// callers.
    /// </summary>
    private readonly IDocumentMapper documentMapper;
    /// <summary>
    /// Converts the CDocErrors queue, read after dokument.Validate, into the DocumentMessage lists
    /// returned by reads and by the Validate methods.
    /// </summary>
    private readonly IDocumentErrorMapper documentErrorMapper;
    private readonly IFeatureMapper featureMapper;
    private readonly IDocumentTypeMapper documentTypeMapper;
    private readonly IMarkerMapper markerMapper;
    private readonly IDocumentRelationMapper documentRelationMapper;
    private readonly ITransactionDocumentMapper transactionDocumentMapper;
    /// <summary>
    /// AutoMapper instance; in this code it turns a loaded Document into DocumentV2.
    /// </summary>
    private readonly IMapper _mapper;

    /// <summary>
    /// Checks custom issues before any connection work; saveOrValidate for custom issues does no
    /// ModelState check after calling it, so any rejection has to surface from its Validate call.
    /// </summary>
    private readonly IValidationThatThrowsException<Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentIssue> _validationService;

    /// <summary>
    /// All collaborators arrive through injection and are only stored here; nothing is resolved or
    /// queried until a method runs.
    /// </summary>
    public DocumentService(IUnityContainer unityContainer,
        IItgConnectionPool itgConnectionPool,
        Lazy<DocumentDataAdapter> documentDataAdapter,
        Lazy<FeatureDataAdapter> featureDataAdapter,
        Lazy<DocumentTypeDataAdapter> documentTypeDataAdapter,
        Lazy<CurrencyTableDataAdapter> currencyTableDataAdapter,
        Lazy<YearDataAdapter> yearDataAdapter,
        Lazy<IsExistDataAdapter> isExistDataAdapter,
        IDocumentMapper documentMapper,
        IDocumentErrorMapper documentErrorMapper,
        IFeatureMapper featureMapper,
        IDocumentTypeMapper documentTypeMapper,
        IMarkerMapper markerMapper,
        IDocumentRelationMapper documentRelationMapper,
        ITransactionDocumentMapper transactionDocumentMapper,
        IMapper mapper,
        IValidationThatThrowsException<Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentIssue> validationService)
    {
        this.unityContainer = unityContainer;
        this.itgConnectionPool = itgConnectionPool;
        this.documentDataAdapter = documentDataAdapter;
        this.featureDataAdapter = featureDataAdapter;
        this.documentTypeDataAdapter = documentTypeDataAdapter;
        this.currencyTableDataAdapter = currencyTableDataAdapter;
        this.yearDataAdapter = yearDataAdapter;
        this.isExistDataAdapter = isExistDataAdapter;
        this.documentMapper = documentMapper;
        this.documentErrorMapper = documentErrorMapper;
        this.featureMapper = featureMapper;
        this.documentTypeMapper = documentTypeMapper;
        this.markerMapper = markerMapper;
        this.documentRelationMapper = documentRelationMapper;
        this.transactionDocumentMapper = transactionDocumentMapper;
        _mapper = mapper;
        _validationService = validationService;
    }

    #region GetDocument

    /// <summary>
    /// Returns the document identified by id and year. The year is checked first so an unknown year
    /// fails with YearNotFoundException before a pooled connection is taken.
    /// </summary>
    public Document GetDocument(DocumentIdentifier documentIdentifier)
    {
        // IsExist signals an unknown year with a negative result; zero or above lets the call
        // continue.
        if (yearDataAdapter.Value.IsExist(documentIdentifier.YearId) < 0)
        {
            throw new YearNotFoundException(documentIdentifier.YearId);
        }

        return getDocument(documentIdentifier);
    }

    /// <summary>
    /// Same year check and load as GetDocument, with the loaded Document then projected to
    /// DocumentV2 through AutoMapper.
    /// </summary>
    public DocumentV2 GetDocumentV2(DocumentIdentifier documentIdentifier)
    {
        if (yearDataAdapter.Value.IsExist(documentIdentifier.YearId) < 0)
        {
            throw new YearNotFoundException(documentIdentifier.YearId);
        }

        return _mapper.Map<DocumentV2>(getDocument(documentIdentifier));
    }

    /// <summary>
    /// Loads one document through a pooled connection: opens the year's buffer, loads by id,
    /// validates so the error queue holds the document's messages, maps it, trims a
    /// duplicate-number warning that only matches the document itself, and attaches relations read
    /// from the database. Exceptions thrown inside the action carry out of the call; the finally
    /// block still disposes both wrappers.
    /// </summary>
    private Document getDocument(DocumentIdentifier documentIdentifier)
    {
        // Declared outside the lambda so the action and the surrounding method share the load
        // result and the mapped document.
        int nErr = 0;
        Document document = null;

        // new CancellationToken() can never be cancelled, so the action runs to completion or
        // until it throws.
        itgConnectionPool.PerformAction(service =>
        {
            CPDokument dokument = null;
            CDocErrors fkMessageQueue = null;

            try
            {
                dokument = service.CreateAndOpenDokument(string.Format("{0};BUFOR", documentIdentifier.YearId));
                fkMessageQueue = service.CreateDocErrors();

                dokument.Clear();
                // ValidateSync wraps dokument.GetByID; only a result of 1 counts as a successful
                // load, any other value ends the call with ModelStateIsInvalidException carrying
                // the current ModelState.
                nErr = ValidateSync<int>(dokument.GetByID, documentIdentifier.Id);
                if (nErr != 1)
                {
                    throw new ModelStateIsInvalidException(ModelState);
                }

                // A successful call can still leave the id field at 0, which is treated as no
                // document with that id in the year.
                if (dokument["id"] == 0)
                {
                    throw new DocumentNotFoundException(documentIdentifier.Id, documentIdentifier.YearId);
                }
                // Validate runs before the mapping so the messages read from fkMessageQueue a few
                // lines later are the ones it produced.
                dokument.Validate();

                document = documentMapper.Map(dokument);
                if (document is not null)
                {
                    document.FKMessages = documentErrorMapper.Map(fkMessageQueue);
                }

                // The count covers documents with the same year, source and number; a count of 1
                // means only this document holds the number. Example: count 1 removes the
                // duplicate warning, count 2 keeps it. Blank numbers skip the check entirely.
                if (!string.IsNullOrWhiteSpace(document.DocumentNumber) && documentDataAdapter.Value.GetCountByYearOidAndSourceAndDocumentNumber(document.YearId, (int)document.Source, document.DocumentNumber) <= 1)
                {
                    // The warning is matched by type and by a text fragment, so the literal must
                    // match the message text the queue produces for the filter to remove it.
                    document.FKMessages?.RemoveAll(x => x.Type == enumFKDocumentMessageType.Warning && x.Message.Contains(@"Dokument o podanym numerze został już wprowadzony do bufora. Znaleziony duplikat"));
                }

                // Relations come from the data adapter, not from the ITG document object, and
                // replace whatever the mapper put in Relations.
                var documentRelations = documentDataAdapter.Value.GetDocumentRelations(documentIdentifier.Id, documentIdentifier.YearId);
                document.Relations = documentRelationMapper.Map(documentRelations);
            }
            finally
            {
                // Both wrappers are released whether the load succeeded or threw; null checks
                // cover a failure before either was created.
                dokument?.Dispose();
                fkMessageQueue?.Dispose();
            }
        }, new CancellationToken());

        return document;
    }

    #endregion GetDocument

    #region GetDocumentList

    /// <summary>
    /// Returns every list element the adapter yields, with no year, source or date filter and no
    /// year check.
    /// </summary>
    public List<DocumentListElement> GetDocumentList()
    {
        var documentListElementModels = documentDataAdapter.Value.GetListElems();

        return documentMapper.MapListElement(documentListElementModels);
    }

    /// <summary>
    /// Same list shape as the unfiltered overload, restricted to one year, one source and a date
    /// range, after the year has been confirmed.
    /// </summary>
    public List<DocumentListElement> GetDocumentList(int yearId, enumDocumentSource source, DateTime dateFrom, DateTime dateTo)
    {
        if (yearDataAdapter.Value.IsExist(yearId) < 0)
        {
            throw new YearNotFoundException(yearId);
        }

        var documentListElementModels = documentDataAdapter.Value.GetListElemsByYearOidAndSourceWithinDateRange(yearId, source, dateFrom, dateTo);

        return documentMapper.MapListElement(documentListElementModels);
    }

    /// <summary>
    /// Filters the list by contractor position as well. The contractor is checked first, so when
    /// both contractor and year are unknown the caller sees ContractorNotFoundException.
    /// </summary>
    public List<DocumentListElement> GetDocumentListByContractorPosition(int yearId, enumDocumentSource source, int contractorPosition, DateTime dateFrom, DateTime dateTo)
    {
        // For contractors zero or below means missing, a stricter threshold than the year check,
        // which only rejects negative results.
        if (isExistDataAdapter.Value.IsContractorExistByPosition(contractorPosition) <= 0)
        {
            throw new ContractorNotFoundException(contractorPosition, true);
        }
        else if (yearDataAdapter.Value.IsExist(yearId) < 0)
        {
            throw new YearNotFoundException(yearId);
        }

        var documentListElementModels = documentDataAdapter.Value.GetListElemsByYearOidAndSourceAndContractorPositionWithinDateRange(yearId, source, contractorPosition, dateFrom, dateTo);

        return documentMapper.MapListElement(documentListElementModels);
    }

    #endregion GetDocumentList

    #region Documents

    #region PredefinedSimpleDocument

    /// <summary>
    /// Saves a simple document and returns its new identifier; failures surface as
    /// ModelStateIsInvalidException, so a returned identifier comes from a successful insert.
    /// </summary>
    public DocumentIdentifier SaveNew(Interface.FKF.Documents.ViewModels.Issue.Simple.DocumentIssue documentIssue)
    {
        saveOrValidate(documentIssue, false, out DocumentIdentifier documentIdentifier, out var _);
        return documentIdentifier;
    }

    /// <summary>
    /// Runs the same build and validation as SaveNew without inserting, and returns the messages
    /// dokument.Validate produced.
    /// </summary>
    public List<DocumentMessage> Validate(Interface.FKF.Documents.ViewModels.Issue.Simple.DocumentIssue documentIssue)
    {
        saveOrValidate(documentIssue, true, out var _, out var messages);
        return messages;
    }

    /// <summary>
    /// Builds a simple document in the buffer: pre-checks the issue, then inside a pooled
    /// connection writes the header, features and each record with its transactions, settlements,
    /// features and dimension splits, validates, and inserts unless onlyValidate is set. Errors
    /// from insert failures or exceptions are gathered on ModelState and thrown at the end of the
    /// action.
    /// </summary>
    private void saveOrValidate(Interface.FKF.Documents.ViewModels.Issue.Simple.DocumentIssue documentIssue, bool onlyValidate, out DocumentIdentifier documentIdentifier, out List<DocumentMessage> messages)
    {
        // -1 is the starting value for both: id stays -1 in validation mode, and nErr stays -1 in
        // the error text when Insert never ran.
        int id = -1, nErr = -1;
        List<DocumentMessage> _messages = new();

        // Records are cast to the shared record interface so validatePredefined can check their
        // features the same way for every issue kind.
        var records = documentIssue.Records.Cast<IDocumentRecordIssue>().ToList();
        // Only document types with the Normal character are accepted for simple documents; any
        // other character adds a ModelState error.
        validatePredefined(documentIssue, records, new enumFKDocumentCharacter[] { enumFKDocumentCharacter.Normal });
        // Stops before taking a connection when the year, type or feature checks recorded any
        // error.
        if (!ModelState.IsValid)
        {
            throw new ModelStateIsInvalidException(ModelState);
        }

        itgConnectionPool.PerformAction(service =>
        {
            CDocErrors fkMessageQueue = null;
            // Collects the sub-collection wrappers taken from each record so the finally block can
            // dispose them after the records loop.
            List<IDisposable> iDisposables = new();
            CPDokument dokument = null;
            CPCecha cecha = null;
            CPZapis zapis = null;
            CPTransakcja transakcja = null;
            CPRozliczenie rozliczenie = null;

            try
            {
                // Setting CurrentDate before the document is created means the entry date written
                // a few lines later reads back the issue date.
                service.BtDatabase.CurrentDate = documentIssue.IssueDate;

                fkMessageQueue = service.CreateDocErrors();
                dokument = service.CreateAndOpenDokument(string.Format("{0}:BUFOR", documentIssue.YearId));

                dokument["skrot"] = documentIssue.TypeCode;
                dokument["nazwa"] = documentIssue.DocumentNumber;
                dokument["tresc"] = documentIssue.Content.SafeNull();

                dokument["datawpr"] = service.BtDatabase.CurrentDate;
                dokument["datadok"] = documentIssue.DocumentDate.SafeSqlDateTimeOrNow();
                dokument["dataoper"] = documentIssue.OperationDate.SafeSqlDateTimeOrNow();

                dokument["znacznik"] = documentIssue.Marker;

                // Features are optional; one wrapper is reused and Insert is called before each
                // assignment, so every feature id lands in its own new row.
                if (documentIssue.Features != null)
                {
                    cecha = dokument.Cecha;
                    foreach (int feature in documentIssue.Features)
                    {
                        cecha.Insert();
                        cecha["typ"] = feature;
                    }
                }

                zapis = dokument.Zapis;
                foreach (var record in documentIssue.Records)
                {
                    // Insert comes first so the fields below fill a new record row rather than
                    // overwriting the previous record.
                    zapis.Insert();
                    zapis["synt"] = record.Account.Synthetic;
                    // Analytic levels are written only when positive; zero leaves the field unset.
                    // Example: Analytic1 = 5 and Analytic2 = 0 writes poz1 only.
                    if (record.Account.Analytic1 > 0)
                    {
                        zapis["poz1"] = record.Account.Analytic1;
                    }

                    if (record.Account.Analytic2 > 0)
                    {
                        zapis["poz2"] = record.Account.Analytic2;
                    }

                    if (record.Account.Analytic3 > 0)
                    {
                        zapis["poz3"] = record.Account.Analytic3;
                    }

                    if (record.Account.Analytic4 > 0)
                    {
                        zapis["poz4"] = record.Account.Analytic4;
                    }

                    if (record.Account.Analytic5 > 0)
                    {
                        zapis["poz5"] = record.Account.Analytic5;
                    }

                    zapis["strona"] = (int)record.Side;
                    // Amounts are handed to the document as strings produced by ToString on the
                    // issue's value.
                    zapis["kwota"] = record.ValuePLN.ToString();
                    zapis["pozycja"] = record.No;
                    zapis["rozbicie"] = record.SplitNo;
                    zapis["opis"] = record.Description.SafeNull();
                    zapis["typopisu"] = record.DescriptionKind;
                    // The parallel-record field is only written when the enum value is above zero,
                    // so zero leaves the document's own default.
                    if ((int)record.ParallelType > 0)
                    {
                        zapis["zapisRownolegly"] = (int)record.ParallelType;
                    }

                    // Every record carries the header's document number, not a per-record value.
                    zapis["numerDok"] = documentIssue.DocumentNumber.SafeNull();

                    //Transakcje rozliczane
                    if (record.Transactions != null)
                    {
                        // The record's transaction collection is taken once per record, filled row
                        // by row, then queued for disposal after the loop.
                        CPTransakcja iZapisTransakcja = zapis.Transakcja;

                        foreach (var transaction in record.Transactions)
                        {
                            iZapisTransakcja.Insert();
                            fillTranskakcja(iZapisTransakcja, transaction);
                        }
                        iDisposables.Add(iZapisTransakcja);
                    }

                    //Rozliczenia
                    if (record.Settlements != null)
                    {
                        // Settlements follow the same pattern as transactions: one collection per
                        // record, one inserted row per settlement, disposed in finally.
                        CPRozliczenie iZapisRozliczenie = zapis.Rozliczenie;
                        foreach (var settlement in record.Settlements)
                        {
                            iZapisRozliczenie.Insert();
                            fillRozliczenie(iZapisRozliczenie, settlement);
                        }

                        iDisposables.Add(iZapisRozliczenie);
                    }

                    //Cechy
                    if (record.Features != null)
                    {
                        CPCecha zapisCecha = zapis.Cecha;
                        foreach (var feature in record.Features)
                        {
                            zapisCecha.Insert();
                            // Record-level feature rows set rodzaj to 1, while the header feature
                            // rows above only set typ.
                            zapisCecha["rodzaj"] = 1;
                            zapisCecha["typ"] = feature;
                        }

                        iDisposables.Add(zapisCecha);
                    }
                    //Wymiary
                    if (record.DimensionSplits != null)
                    {
                        // Each dimension split becomes one row holding its amount and one WYMIAR
                        // field per dimension. Example: a dimension with Index 2 writes the
                        // WYMIAR2 field.
                        CPWymiar zapisWymiar = zapis.Wymiar;
                        foreach (var dimensionSplit in record.DimensionSplits)
                        {
                            zapisWymiar.Insert();
                            zapisWymiar["kwota"] = dimensionSplit.SplitValue.ToString();
                            foreach (var dimension in dimensionSplit.Dimensions)
                            {
                                zapisWymiar[string.Format("WYMIAR{0}", dimension.Index)] =
                                    dimension.Value;
                            }
                        }

                        iDisposables.Add(zapisWymiar);
                    }
                }

                // Validate, message mapping and Insert share one try so any exception goes to
                // ExceptionError instead of escaping; the id check and the ModelState check below
                // still run afterwards.
                try
                {
                    dokument.Validate();
                    _messages = documentErrorMapper.Map(fkMessageQueue);

                    if (!onlyValidate)
                    {
                        // Insert only runs when saving; in validation mode the document is built
                        // and validated but never written.
                        nErr = dokument.Insert();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionError(ex);
                }

                if (!onlyValidate)
                {
                    // The new id is read back from the document after Insert; zero or below
                    // records an error holding nErr followed by every message left in the queue,
                    // all under the Insert key.
                    id = dokument["id"];
                    if (id <= 0)
                    {
                        CustomError("Insert", string.Format("Nie udało się pobrać identyfikatora utworzonego dokumentu. Metoda zwróciła błąd [{0}].", nErr));
                        for (int i = 0; i < fkMessageQueue.Count(); i++)
                        {
                            CustomError("Insert", fkMessageQueue[i]);
                        }
                    };
                }

                // Errors recorded in this pass end the call here, inside the action, so the
                // finally block still disposes every wrapper.
                if (!ModelState.IsValid)
                {
                    throw new ModelStateIsInvalidException(ModelState);
                }
            }
            finally
            {
                // Child wrappers are disposed before the record collection, the document and the
                // error queue that they were taken from.
                rozliczenie?.Dispose();
                transakcja?.Dispose();
                iDisposables.ForEach(x => { x?.Dispose(); });
                zapis?.Dispose();
                cecha?.Dispose();
                dokument?.Dispose();
                fkMessageQueue?.Dispose();
            }
        }, new CancellationToken());

        // The messages list is built after the action returns, so callers get a fresh list even
        // when the mapper produced null or an empty list.
        messages = new();
        if (_messages is not null && _messages.Count > 0) messages.AddRange(_messages);
        // In validation mode the identifier holds -1 with the issue's year.
        documentIdentifier = new(id, documentIssue.YearId);
    }

    /// <summary>
    /// Writes one simple-document transaction row: PLN amount, interest type and rate, advance flag
    /// and maturity date; no foreign-currency amount is set here.
    /// </summary>
    private void fillTranskakcja(CPTransakcja transakcja, Interface.FKF.Documents.ViewModels.Issue.Simple.DocumentTransactionIssue transaction)
    {
        transakcja["kwota"] = transaction.ValuePLN.ToString();
        transakcja["ustawowe"] = (int)transaction.InterestType;
        transakcja["stopa"] = transaction.InterestRate.ToString();
        transakcja["zaliczka"] = transaction.Advance;
        transakcja["termin"] = DateTimeExt.SafeSqlDateTimeOrNow(transaction.MaturityDate);
    }

    /// <summary>
    /// A settlement points either at a transaction id or, when that is absent, at the settled
    /// document; both amount fields are written in either case.
    /// </summary>
    private void fillRozliczenie(CPRozliczenie rozliczenie, Interface.FKF.Documents.ViewModels.Issue.Simple.DocumentSettlementIssue settlement)
    {
        if (settlement.TransactionId.HasValue)
        {
            rozliczenie["transakcja"] = settlement.TransactionId.Value;
        }
        else
        {
            rozliczenie["dokRozliczany"] = settlement.SettledDocument;
        }
        rozliczenie["kwota"] = settlement.ValuePLN.ToString();
        rozliczenie["kwota_w"] = settlement.Value.ToString();
    }

    #endregion

    #region SaleInvoice_FA

    /// <summary>
    /// Saves a sale invoice and returns its new identifier from the shared save-or-validate path.
    /// </summary>
    public DocumentIdentifier SaveNew(Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentIssue documentIssue)
    {
        saveOrValidate(documentIssue, false, out DocumentIdentifier documentIdentifier, out var _);
        return documentIdentifier;
    }

    /// <summary>
    /// Validates a sale invoice without inserting and returns the validation messages.
    /// </summary>
    public List<DocumentMessage> Validate(Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentIssue documentIssue)
    {
        saveOrValidate(documentIssue, true, out var _, out var messages);
        return messages;
    }

    /// <summary>
    /// Same fields as the simple transaction row plus kwota_w, the foreign-currency amount.
    /// </summary>
    private void fillTranskakcja(CPTransakcja transakcja, Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentTransactionIssue transaction)
    {
        transakcja["kwota"] = transaction.ValuePLN.ToString();
        transakcja["kwota_w"] = transaction.Value.ToString();
        transakcja["ustawowe"] = (int)transaction.InterestType;
        transakcja["stopa"] = transaction.InterestRate.ToString();
        transakcja["zaliczka"] = transaction.Advance;
        transakcja["termin"] = DateTimeExt.SafeSqlDateTimeOrNow(transaction.MaturityDate);
    }

    /// <summary>
    /// Same rule as the simple settlement: transaction id when present, otherwise the settled
    /// document, then both amounts.
    /// </summary>
    private void fillRozliczenie(CPRozliczenie rozliczenie, Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentSettlementIssue settlement)
    {
        if (settlement.TransactionId.HasValue)
        {
            rozliczenie["transakcja"] = settlement.TransactionId.Value;
        }
        else
        {
            rozliczenie["dokRozliczany"] = settlement.SettledDocument;
        }
        rozliczenie["kwota"] = settlement.ValuePLN.ToString();
        rozliczenie["kwota_w"] = settlement.Value.ToString();
    }

    #endregion SaleInvoice_FA

    #region PurchaseInvoice_FZ

    /// <summary>
    /// Saves a purchase invoice and returns its new identifier.
    /// </summary>
    public DocumentIdentifier SaveNew(Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentIssue documentIssue)
    {
        saveOrValidate(documentIssue, false, out DocumentIdentifier documentIdentifier, out var _);
        return documentIdentifier;
    }

    /// <summary>
    /// Validates a purchase invoice without inserting and returns the validation messages.
    /// </summary>
    public List<DocumentMessage> Validate(Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentIssue documentIssue)
    {
        saveOrValidate(documentIssue, true, out var _, out var messages);
        return messages;
    }

    /// <summary>
    /// Builds a purchase invoice like the simple path and adds contractor, extra dates, currency
    /// fields, split-payment and SME flags, JPK_V7 attributes, VAT register rows, and
    /// document-level transactions and settlements. Extra pre-checks cover dimension sums and the
    /// SME flag, and all of them run before the connection is taken.
    /// </summary>
    private void saveOrValidate(Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentIssue documentIssue, bool onlyValidate, out DocumentIdentifier documentIdentifier, out List<DocumentMessage> messages)
    {
        int id = -1, nErr = -1;
        List<DocumentMessage> _messages = new();

        var records = documentIssue.Records.Cast<IDocumentRecordIssue>().ToList();
        // Purchase invoices accept the VAT_Purchase and VAT_MarginPurchase characters only; the
        // contractor and currency table are also checked because this issue kind goes through the
        // extended branch in validatePredefined.
        validatePredefined(documentIssue, records, new enumFKDocumentCharacter[] { enumFKDocumentCharacter.VAT_Purchase, enumFKDocumentCharacter.VAT_MarginPurchase });

        // Each record's dimension splits must add up to its PLN value. Example: splits 60 and 40
        // against ValuePLN 100 pass; 60 and 30 add an error under the key built from Records[i]
        // and DimensionSplits.
        for (int i = 0; i < documentIssue.Records.Count; i++)
        {
            var record = documentIssue.Records[i];
            if (record.DimensionSplits is not null)
            {
                if (record.DimensionSplits.Sum(x => x.SplitValue) != record.ValuePLN)
                {
                    CustomError(FullKey(new[] { $"Records[{i}]", nameof(record.DimensionSplits) }), @"Suma pól SplitValue musi się równać wartości pola ValuePLN.");
                }
            }
        }

        // The type is looked up again here to read its character for the SME rule.
        DocumentTypeModel documentTypeModel = documentTypeDataAdapter.Value.GetObject(documentIssue.TypeCode, documentIssue.YearId);
        DocumentType _dt = documentTypeMapper.Map(documentTypeModel);
        if (_dt is null)
        {
            NotFound(nameof(documentIssue.TypeCode));
        }
        else if (_dt.Character != enumFKDocumentCharacter.VAT_MarginPurchase && documentIssue.IsSmeProcedure)
        {
            CustomError(nameof(documentIssue.TypeCode), @$"Dla dokumentu: '{documentIssue.TypeCode}', pole IsSmeProcedure nie może być zaznaczone.");
        }

        // All pre-check errors, including those from validatePredefined, are reported together
        // here before any connection work.
        if (!ModelState.IsValid)
        {
            throw new ModelStateIsInvalidException(ModelState);
        }

        itgConnectionPool.PerformAction(service =>
        {
            CDocErrors fkMessageQueue = null;
            List<IDisposable> iDisposables = new();
            CPDokument dokument = null;
            CPCecha cecha = null;
            CPZapis zapis = null;
            CRejestrVAT iDokRejestrVAT = null;
            CPTransakcja transakcja = null;
            CPRozliczenie rozliczenie = null;

            try
            {
                service.BtDatabase.CurrentDate = documentIssue.IssueDate;

                fkMessageQueue = service.CreateDocErrors();
                dokument = service.CreateAndOpenDokument(string.Format("{0}:BUFOR", documentIssue.YearId));

                dokument["skrot"] = documentIssue.TypeCode;
                dokument["nazwa"] = documentIssue.DocumentNumber;
                dokument["kontrahent"] = documentIssue.ContractorPosition;
                dokument["tresc"] = documentIssue.Content.SafeNull();

                dokument["datawpr"] = service.BtDatabase.CurrentDate;
                dokument["datadok"] = documentIssue.DocumentDate.SafeSqlDateTimeOrNow();
                dokument["dataoper"] = documentIssue.OperationDate.SafeSqlDateTimeOrNow();
                dokument["datawpl"] = documentIssue.ReceiptDate.SafeSqlDateTimeOrNow();
                dokument["dataokr"] = documentIssue.PeriodDate.SafeSqlDateTimeOrNow();

                // Currency fields are written only when a currency code is given. Rate and table
                // id are written only when positive, while the rate type is always written inside
                // this branch.
                if (!string.IsNullOrEmpty(documentIssue.Currency))
                {
                    dokument["waluta"] = documentIssue.Currency;
                    if (documentIssue.CurrencyRate > 0)
                    {
                        dokument["kurs"] = documentIssue.CurrencyRate.ToString();
                    }
                    if (documentIssue.CurrencyRateTableId > 0)
                    {
                        dokument["tabela"] = documentIssue.CurrencyRateTableId;
                    }
                    dokument["typkursu"] = (int)documentIssue.CurrencyRateType;
                }

                dokument["znacznik"] = documentIssue.Marker;

                dokument["mppFlags"] = (int)documentIssue.SplitPaymentType;
                // The SME flag is stored as the string "1" or "0".
                dokument["proceduraSME"] = (documentIssue.IsSmeProcedure) ? "1" : "0";

                // Flag enums are expanded into individual flags, the zero flag is dropped, and the
                // names are joined with commas. Example: a value holding flags A and B produces
                // "A,B" after the trailing comma is trimmed.
                if (documentIssue.JPK_V7Attributes != null)
                {
                    string value = string.Empty;
                    foreach (Enum flag in Enum<enumJPK_V7DocumentAttribute>.GetFlags(documentIssue.JPK_V7Attributes.Value).Where(x => (int)(enumJPK_V7DocumentAttribute)x != 0))
                    {
                        value += $"{flag.ToString()},";
                    }
                    value = value.TrimEnd(',');
                    dokument["JPK_V7"] = value;
                }

                if (documentIssue.Features != null)
                {
                    cecha = dokument.Cecha;
                    foreach (int feature in documentIssue.Features)
                    {
                        cecha.Insert();
                        cecha["typ"] = feature;
                    }
                }

                // Records are written as in the simple path, plus per-record copies of the
                // header's currency, rate, table and rate type.
                zapis = dokument.Zapis;
                foreach (var record in documentIssue.Records)
                {
                    zapis.Insert();
                    zapis["synt"] = record.Account.Synthetic;
                    if (record.Account.Analytic1 > 0)
                    {
                        zapis["poz1"] = record.Account.Analytic1;
                    }
                    if (record.Account.Analytic2 > 0)
                    {
                        zapis["poz2"] = record.Account.Analytic2;
                    }
                    if (record.Account.Analytic3 > 0)
                    {
                        zapis["poz3"] = record.Account.Analytic3;
                    }
                    if (record.Account.Analytic4 > 0)
                    {
                        zapis["poz4"] = record.Account.Analytic4;
                    }
                    if (record.Account.Analytic5 > 0)
                    {
                        zapis["poz5"] = record.Account.Analytic5;
                    }

                    zapis["pozycja"] = record.No;
                    zapis["rozbicie"] = record.SplitNo;
                    zapis["strona"] = (int)record.Side;

                    if (!string.IsNullOrEmpty(documentIssue.Currency))
                    {
                        zapis["waluta"] = documentIssue.Currency;
                        if (documentIssue.CurrencyRate > 0)
                        {
                            zapis["kurs"] = documentIssue.CurrencyRate.ToString();
                        }
                        if (documentIssue.CurrencyRateTableId > 0)
                        {
                            zapis["tabela"] = documentIssue.CurrencyRateTableId;
                        }
                        zapis["typkursu"] = (int)documentIssue.CurrencyRateType;

                        // The foreign amount is written only for currency documents; PLN-only
                        // documents get just the kwota field below.
                        zapis["wkwota"] = record.Value.ToString();
                    }

                    zapis["kwota"] = record.ValuePLN.ToString();
                    zapis["opis"] = record.Description.SafeNull();
                    // The description kind is cast to int here before being written.
                    zapis["typopisu"] = (int)record.DescriptionKind;
                    if ((int)record.ParallelType > 0)
                    {
                        zapis["zapisRownolegly"] = (int)record.ParallelType;
                    }

                    //Rozliczenia
                    if (record.Settlements != null)
                    {
                        CPRozliczenie iZapisRozliczenie = zapis.Rozliczenie;
                        foreach (var settlement in record.Settlements)
                        {
                            iZapisRozliczenie.Insert();
                            fillRozliczenie(iZapisRozliczenie, settlement);
                        }

                        iDisposables.Add(iZapisRozliczenie);
                    }

                    //Transakcje rozliczane
                    if (record.Transactions != null)
                    {
                        CPTransakcja iZapisTransakcja = zapis.Transakcja;

                        foreach (var transaction in record.Transactions)
                        {
                            iZapisTransakcja.Insert();
                            fillTranskakcja(iZapisTransakcja, transaction);
                        }

                        iDisposables.Add(iZapisTransakcja);
                    }

                    //Cechy
                    if (record.Features != null)
                    {
                        CPCecha zapisCecha = zapis.Cecha;
                        foreach (var feature in record.Features)
                        {
                            zapisCecha.Insert();
                            zapisCecha["rodzaj"] = 1;
                            zapisCecha["typ"] = feature;
                        }

                        iDisposables.Add(zapisCecha);
                    }
                    //Wymiary
                    if (record.DimensionSplits != null)
                    {
                        CPWymiar zapisWymiar = zapis.Wymiar;
                        foreach (var dimensionSplit in record.DimensionSplits)
                        {
                            zapisWymiar.Insert();
                            zapisWymiar["kwota"] = dimensionSplit.SplitValue.ToString();
                            foreach (var dimension in dimensionSplit.Dimensions)
                            {
                                zapisWymiar[string.Format("WYMIAR{0}", dimension.Index)] =
                                    dimension.Value;
                            }
                        }

                        iDisposables.Add(zapisWymiar);
                    }
                }

                //Rejestr VAT
                iDokRejestrVAT = dokument.RejestrVAT;
                // Each VAT register row gets its definition, PLN net, VAT and gross, type, period,
                // period type and marker, plus optional JPK_V7 product groups and rate.
                foreach (var rejestr in documentIssue.VatRegisters)
                {
                    iDokRejestrVAT.Insert();
                    iDokRejestrVAT["def"] = rejestr.DefinitionId;
                    iDokRejestrVAT["netto"] = rejestr.NetValuePLN.ToString();
                    iDokRejestrVAT["vat"] = rejestr.VatValuePLN.ToString();
                    iDokRejestrVAT["brutto"] = rejestr.GrossValuePLN.ToString();
                    iDokRejestrVAT["typabc"] = (int)rejestr.Type;

                    iDokRejestrVAT["okres"] = rejestr.Period;
                    iDokRejestrVAT["oczek"] = (int)rejestr.PeriodType;
                    iDokRejestrVAT["znacznik"] = rejestr.Marker;

                    if (rejestr.JPK_V7ProductGroups != null)
                    {
                        string value = string.Empty;
                        foreach (Enum flag in Enum<enumJPK_V7ProductGroup>.GetFlags(rejestr.JPK_V7ProductGroups.Value).Where(x => (int)(enumJPK_V7ProductGroup)x != 0))
                        {
                            value += $"{flag.ToString()},";
                        }
                        value = value.TrimEnd(',');

                        iDokRejestrVAT["JPK_V7"] = value;
                    }

                    // Three rate codes are turned into numbers without regard to case: ZW to -1,
                    // NP to -2, BP to -3; any other text is written as given. Example: "zw"
                    // becomes -1, "23" stays "23". A blank rate leaves the field unset.
                    if (!string.IsNullOrWhiteSpace(rejestr.VatRate))
                    {
                        if ("ZW".Equals(rejestr.VatRate, StringComparison.InvariantCultureIgnoreCase))
                        {
                            iDokRejestrVAT["stawka"] = -1;
                        }
                        else if ("NP".Equals(rejestr.VatRate, StringComparison.InvariantCultureIgnoreCase))
                        {
                            iDokRejestrVAT["stawka"] = -2;
                        }
                        else if ("BP".Equals(rejestr.VatRate, StringComparison.InvariantCultureIgnoreCase))
                        {
                            iDokRejestrVAT["stawka"] = -3;
                        }
                        else
                        {
                            iDokRejestrVAT["stawka"] = rejestr.VatRate;
                        }
                    }
                }

                //Transakcje rozliczane
                if (documentIssue.Transactions != null)
                {
                    // Document-level transactions are kept in the transakcja field so the finally
                    // block disposes them.
                    transakcja = dokument.Transakcja;
                    foreach (var transaction in documentIssue.Transactions)
                    {
                        transakcja.Insert();
                        fillTranskakcja(transakcja, transaction);
                    }
                }

                //Rozliczenia
                if (documentIssue.Settlements != null)
                {
                    // Document-level settlements are held in the rozliczenie field for disposal in
                    // the same way.
                    rozliczenie = dokument.Rozliczenie;
                    foreach (var settlement in documentIssue.Settlements)
                    {
                        rozliczenie.Insert();
                        fillRozliczenie(rozliczenie, settlement);
                    }
                }

                // Same finish as the simple path: validate and map messages, insert unless only
                // validating, with exceptions passed to ExceptionError.
                try
                {
                    dokument.Validate();
                    _messages = documentErrorMapper.Map(fkMessageQueue);

                    if (!onlyValidate)
                    {
                        nErr = dokument.Insert();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionError(ex);
                }

                if (!onlyValidate)
                {
                    // A missing id after insert records nErr and every queued message under the
                    // Insert key, then the check below throws.
                    id = dokument["id"];
                    if (id <= 0)
                    {
                        CustomError("Insert", string.Format("Nie udało się pobrać identyfikatora utworzonego dokumentu. Metoda zwróciła błąd [{0}].", nErr));
                        for (int i = 0; i < fkMessageQueue.Count(); i++)
                        {
                            CustomError("Insert", fkMessageQueue[i]);
                        }
                    };
                }

                if (!ModelState.IsValid)
                {
                    throw new ModelStateIsInvalidException(ModelState);
                }
            }
            finally
            {
                // The VAT register wrapper is disposed along with the other children, before the
                // document it was taken from.
                rozliczenie?.Dispose();
                transakcja?.Dispose();
                iDokRejestrVAT?.Dispose();
                iDisposables.ForEach(x => { x?.Dispose(); });
                zapis?.Dispose();
                cecha?.Dispose();
                dokument?.Dispose();
                fkMessageQueue?.Dispose();
            }
        }, new CancellationToken());

        // Copies the mapped messages into a new list; in validation mode id is still -1.
        messages = new();
        if (_messages is not null && _messages.Count > 0) messages.AddRange(_messages);
        documentIdentifier = new(id, documentIssue.YearId);

    }

    /// <summary>
    /// Purchase transaction rows carry both amounts, interest type and rate, advance, maturity
    /// date, and also the podstawaRKP value.
    /// </summary>
    private void fillTranskakcja(CPTransakcja transakcja, Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentTransactionIssue transaction)
    {
        transakcja["kwota_w"] = transaction.Value.ToString();
        transakcja["kwota"] = transaction.ValuePLN.ToString();
        transakcja["ustawowe"] = (int)transaction.InterestType;
        transakcja["stopa"] = transaction.InterestRate.ToString();
        transakcja["zaliczka"] = transaction.Advance;
        transakcja["termin"] = DateTimeExt.SafeSqlDateTimeOrNow(transaction.MaturityDate);
        transakcja["podstawaRKP"] = transaction.RKP.ToString();
    }

    /// <summary>
    /// Same settlement rule as the other issue kinds: transaction id first, otherwise the settled
    /// document.
    /// </summary>
    private void fillRozliczenie(CPRozliczenie rozliczenie, Interface.FKF.Documents.ViewModels.Issue.PurchaseInvoice.DocumentSettlementIssue settlement)
    {
        if (settlement.TransactionId.HasValue)
        {
            rozliczenie["transakcja"] = settlement.TransactionId.Value;
        }
        else
        {
            rozliczenie["dokRozliczany"] = settlement.SettledDocument;
        }
        rozliczenie["kwota"] = settlement.ValuePLN.ToString();
        rozliczenie["kwota_w"] = settlement.Value.ToString();
    }

    #endregion PurchaseInvoce_FZ

    #region CustomDocument

    /// <summary>
    /// Shared pre-check for the predefined issue kinds. An unknown year throws at once; extended
    /// issues also need an existing contractor and, when both currency and table id are set, an
    /// existing table. The type must exist and have one of the supported characters, and every
    /// document and record feature must exist in the year. Most failures are added to ModelState
    /// rather than thrown, and the method returns true whenever it does not throw.
    /// </summary>
    private bool validatePredefined(IDocumentIssue documentIssue,
                                   IList<IDocumentRecordIssue> documentRecordIssues,
                                   IEnumerable<enumFKDocumentCharacter> supportedCharacters)
    {
        if (yearDataAdapter.Value.IsExist(documentIssue.YearId) < 0)
        {
            throw new YearNotFoundException(documentIssue.YearId);
        }

        if (documentIssue is IDocumentIssueExtended documentIssueExtended)
        {
            // A contractor result of zero or below throws immediately, so the currency table check
            // is skipped for an unknown contractor.
            if (isExistDataAdapter.Value.IsContractorExistByPosition(documentIssueExtended.ContractorPosition) <= 0)
            {
                throw new ContractorNotFoundException(documentIssueExtended.ContractorPosition, true);
            }
            else if (!string.IsNullOrEmpty(documentIssueExtended.Currency) && documentIssueExtended.CurrencyRateTableId > 0
               && currencyTableDataAdapter.Value.IsExist(documentIssueExtended.CurrencyRateTableId, documentIssueExtended.Currency) < 0)
            {
                NotFound(nameof(documentIssueExtended.CurrencyRateTableId));
            }
        }

        DocumentTypeModel documentTypeModel = documentTypeDataAdapter.Value.GetObject(documentIssue.TypeCode, documentIssue.YearId);
        DocumentType _dt = documentTypeMapper.Map(documentTypeModel);
        if (_dt is null)
        {
            NotFound(nameof(documentIssue.TypeCode));
        }
        else if (!supportedCharacters.Any(c => c == _dt.Character))
        {
            CustomError(nameof(documentIssue.TypeCode),
                        @"Nieobsługiwany charakter typu dokumentu. Obsługiwane charaktery typów dokumentów: [" + supportedCharacters.Select(t => t.ToString()).Aggregate((c, n) => { return c + ", " + n; }) + "].");
        }

        if (documentIssue.Features != null)
        {
            for (int i = 0; i < documentIssue.Features.Count; i++)
            {
                // Document features are checked one by one against the year; a negative result
                // adds NotFound under Features[i], e.g. Features[1] for the second entry.
                if (featureDataAdapter.Value.IsDocumentFeatureExist(documentIssue.Features[i], documentIssue.YearId, false) < 0)
                {
                    NotFound($"{nameof(documentIssue.Features)}[{i}]");
                }
            }
        }

        for (int i = 0; i < documentRecordIssues.Count; i++)
        {
            if (documentRecordIssues[i].Features != null)
            {
                for (int j = 0; j < documentRecordIssues[i].Features.Count; j++)
                {
                    // Record features use the record-level check, and failures are keyed by the
                    // record and feature indexes joined through FullKey.
                    if (featureDataAdapter.Value.IsDocumentRecordFeatureExist(documentRecordIssues[i].Features[j], documentIssue.YearId, false) < 0)
                    {
                        NotFound(FullKey(new[] { "Records" + $"[{i}]", "Features" + $"[{j}]" }));
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Saves a custom document and returns its new identifier.
    /// </summary>
    public DocumentIdentifier SaveNew(Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentIssue documentIssue)
    {
        saveOrValidate(documentIssue, false, out DocumentIdentifier documentIdentifier, out var _);
        return documentIdentifier;
    }

    /// <summary>
    /// Validates a custom document without inserting and returns the validation messages.
    /// </summary>
    public List<DocumentMessage> Validate(Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentIssue documentIssue)
    {
        saveOrValidate(documentIssue, true, out var _, out var messages);
        return messages;
    }

    /// <summary>
    /// Builds a fully caller-described document: the header, records with transactions,
    /// settlements, features and dimensions, VAT and CIT/PIT rate positions, VAT register rows,
    /// document-level transactions and settlements, and relations. Only the injected validator runs
    /// beforehand. Fields are written through SetValue, which gets a setter and the value, so
    /// whether a field is written is decided there rather than inline.
    /// </summary>
    private void saveOrValidate(Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentIssue documentIssue, bool onlyValidate, out DocumentIdentifier documentIdentifier, out List<DocumentMessage> messages)
    {
        int id = -1, nErr = -1;
        List<DocumentMessage> _messages = new();

        _validationService.Validate(documentIssue);

        itgConnectionPool.PerformAction(service =>
        {
            CDocErrors fkMessageQueue = null;
            List<IDisposable> iDisposables = new();
            // The VAT and CIT/PIT rate positions are tracked apart from the record wrappers and
            // disposed before the register they were taken from.
            List<IDisposable> vatPositionDisposables = new();
            CPDokument dokument = null;
            CPCecha cecha = null;
            CPZapis zapis = null;
            CRejestrVAT rejestr = null;
            CPTransakcja transakcja = null;
            CPRozliczenie rozliczenie = null;
            CPPowiazanie powiazania = null;

            try
            {
                service.BtDatabase.CurrentDate = documentIssue.IssueDate;

                fkMessageQueue = service.CreateDocErrors();
                dokument = service.CreateAndOpenDokument(string.Format("{0}:BUFOR", documentIssue.YearId));

                dokument["skrot"] = documentIssue.TypeCode;
                dokument["nazwa"] = documentIssue.DocumentNumber;

                // SetValue receives a lambda that writes into the document and the issue value,
                // keeping the write rule for optional fields in one place.
                SetValue(x => dokument["tresc"] = x, documentIssue.Content);
                SetValue(x => dokument["kontrahent"] = x, documentIssue.ContractorPosition);

                dokument["datawpr"] = service.BtDatabase.CurrentDate;
                SetValue(x => dokument["datadok"] = x, documentIssue.DocumentDate);
                SetValue(x => dokument["dataoper"] = x, documentIssue.OperationDate);
                SetValue(x => dokument["datawpl"] = x, documentIssue.ReceiptDate);
                SetValue(x => dokument["dataokr"] = x, documentIssue.PeriodDate);
                SetValue(x => dokument["dataOdprawy"] = x, documentIssue.ClearanceDate);

                // Numeric values are turned into strings with ?.ToString(), so a null number
                // reaches SetValue as a null string.
                SetValue(x => dokument["kurs"] = x, documentIssue.CurrencyRate?.ToString());
                SetValue(x => dokument["typkursu"] = (int)x, documentIssue.CurrencyRateType);
                SetValue(x => dokument["waluta"] = x, documentIssue.Currency);
                SetValue(x => dokument["tabela"] = x, documentIssue.CurrencyRateTableId);
                SetValue(x => dokument["kwota"] = x, documentIssue.ValuePLN?.ToString());
                SetValue(x => dokument["wkwota"] = x, documentIssue.Value?.ToString());
                SetValue(x => dokument["kwotaZRow"] = x, documentIssue.ValueParallel?.ToString());
                SetValue(x => dokument["kwotaPozaRej"] = x, documentIssue.ValueOffVatRegistry?.ToString());
                SetValue(x => dokument["saldopoczrk"] = x, documentIssue.OpeningBalance?.ToString());
                SetValue(x => dokument["saldozaprk"] = x, documentIssue.RecordsBalance?.ToString());
                SetValue(x => dokument["dataWystawieniaKsef"] = x, documentIssue.IssueDateKSeF);
                SetValue(x => dokument["guidEarch"] = x, documentIssue.eArchiveId?.ToString());
                SetValue(x => dokument["numerKsef"] = x, documentIssue.NumberKSeF);
                SetValue(x => dokument["znacznik"] = x, documentIssue.Marker);
                SetValue(x => dokument["mppFlags"] = (int)x, documentIssue.SplitPaymentType);
                // The SME flag always resolves to "1" or "0", so this value is never null.
                SetValue(x => dokument["proceduraSME"] = x, (documentIssue.IsSmeProcedure) ? "1" : "0");
                if (documentIssue.JPK_V7Attributes != null)
                {
                    string value = string.Empty;
                    foreach (Enum flag in Enum<enumJPK_V7DocumentAttribute>.GetFlags(documentIssue.JPK_V7Attributes.Value).Where(x => (int)(enumJPK_V7DocumentAttribute)x != 0))
                    {
                        value += $"{flag.ToString()},";
                    }
                    value = value.TrimEnd(',');
                    dokument["JPK_V7"] = value;
                }

                // dokument.Cecha is read on every pass and the field keeps the last wrapper, which
                // is the one the finally block disposes.
                if (documentIssue.Features != null)
                {
                    foreach (int feature in documentIssue.Features)
                    {
                        cecha = dokument.Cecha;
                        cecha.Insert();
                        cecha["typ"] = feature;
                    }
                }

                zapis = dokument.Zapis;
                foreach (var record in documentIssue.Records)
                {
                    zapis.Insert();

                    // Custom records may come without an account; the synthetic account is also
                    // written only when positive, unlike the other issue kinds.
                    if (record.Account is not null)
                    {
                        if (record.Account.Synthetic > 0)
                        {
                            zapis["synt"] = record.Account.Synthetic;
                        }

                        if (record.Account.Analytic1 > 0)
                        {
                            zapis["poz1"] = record.Account.Analytic1;
                        }
                        if (record.Account.Analytic2 > 0)
                        {
                            zapis["poz2"] = record.Account.Analytic2;
                        }
                        if (record.Account.Analytic3 > 0)
                        {
                            zapis["poz3"] = record.Account.Analytic3;
                        }
                        if (record.Account.Analytic4 > 0)
                        {
                            zapis["poz4"] = record.Account.Analytic4;
                        }
                        if (record.Account.Analytic5 > 0)
                        {
                            zapis["poz5"] = record.Account.Analytic5;
                        }
                    }

                    // Side is always written; the currency and amount fields below go through
                    // SetValue.
                    zapis["strona"] = (int)record.Side;
                    SetValue(x => zapis["kurs"] = x, record.CurrencyRate?.ToString());
                    SetValue(x => zapis["typkursu"] = x, record.CurrencyRateType);
                    SetValue(x => zapis["waluta"] = x, record.Currency);
                    SetValue(x => zapis["tabela"] = x, record.CurrencyRateTableId);
                    SetValue(x => zapis["kwota"] = x, record.ValuePLN?.ToString());
                    SetValue(x => zapis["wkwota"] = x, record.Value?.ToString());

                    zapis["pozycja"] = record.No;
                    zapis["rozbicie"] = record.SplitNo;
                    SetValue(x => zapis["opis"] = x, record.Description);
                    SetValue(x => zapis["typopisu"] = (int)x, record.DescriptionKind);
                    // The parallel-record type goes through SetValue here, not through the
                    // greater-than-zero check used for the other issue kinds.
                    SetValue(x => zapis["zapisRownolegly"] = (int)x, record.ParallelType);
                    SetValue(x => zapis["numerDok"] = x, record.DocumentNumber);
                    SetValue(x => zapis["dataKPKW"] = x, record.KPKWDate);
                    SetValue(x => zapis["kontoRap"] = x, record.ReportAccount);

                    //Transakcje rozliczane
                    if (record.Transactions != null)
                    {
                        var iZapisTransakcja = zapis.Transakcja;

                        foreach (var transaction in record.Transactions)
                        {
                            iZapisTransakcja.Insert();
                            // Custom record transactions can also point at an existing transaction
                            // and carry currency, bank account and marker fields, so no shared
                            // fill helper is used.
                            SetValue(x => iZapisTransakcja["transakcja"] = x, transaction.TransactionId);
                            SetValue(x => iZapisTransakcja["kurs"] = x, transaction.CurrencyRate?.ToString());
                            SetValue(x => iZapisTransakcja["waluta"] = x, transaction.Currency);
                            SetValue(x => iZapisTransakcja["kwota"] = x, transaction.ValuePLN?.ToString());
                            SetValue(x => iZapisTransakcja["kwota_w"] = x, transaction.Value?.ToString());
                            SetValue(x => iZapisTransakcja["ustawowe"] = (int)x, transaction.InterestType);
                            SetValue(x => iZapisTransakcja["stopa"] = x, transaction.InterestRate?.ToString());
                            SetValue(x => iZapisTransakcja["zaliczka"] = x, transaction.Advance);
                            SetValue(x => iZapisTransakcja["termin"] = x, transaction.MaturityDate);
                            SetValue(x => iZapisTransakcja["podstawaRKP"] = x, transaction.RKP?.ToString());
                            SetValue(x => iZapisTransakcja["rachBenef"] = x, transaction.BankAccountId?.ToString());
                            SetValue(x => iZapisTransakcja["znacznik"] = x, transaction.Marker?.ToString());
                        }

                        iDisposables.Add(iZapisTransakcja);
                    }

                    //Rozliczenia
                    if (record.Settlements != null)
                    {
                        var zapisRozliczenie = zapis.Rozliczenie;
                        foreach (var settlement in record.Settlements)
                        {
                            zapisRozliczenie.Insert();
                            // Custom record settlements add foreign-currency rate, currency and
                            // settled value fields on top of those used by the predefined kinds.
                            SetValue(x => zapisRozliczenie["transakcja"] = x, settlement.TransactionId);
                            SetValue(x => zapisRozliczenie["kurs"] = x, settlement.CurrencyRate?.ToString());
                            SetValue(x => zapisRozliczenie["waluta"] = x, settlement.Currency);
                            SetValue(x => zapisRozliczenie["kwota"] = x, settlement.ValuePLN?.ToString());
                            SetValue(x => zapisRozliczenie["kwota_w"] = x, settlement.Value?.ToString());
                            SetValue(x => zapisRozliczenie["kursWO"] = x, settlement.CurrencyRateForeign?.ToString());
                            SetValue(x => zapisRozliczenie["walutaObca"] = x, settlement.CurrencyForeign);
                            SetValue(x => zapisRozliczenie["rozliczonoWO"] = x, settlement.ValueForeign?.ToString());
                            SetValue(x => zapisRozliczenie["dokRozliczany"] = x, settlement.SettledDocument);
                        }

                        iDisposables.Add(zapisRozliczenie);
                    }

                    //Cechy
                    if (record.Features != null)
                    {
                        var zapisCecha = zapis.Cecha;
                        foreach (var feature in record.Features)
                        {
                            zapisCecha.Insert();
                            zapisCecha["rodzaj"] = 1;
                            zapisCecha["typ"] = feature;
                        }

                        iDisposables.Add(zapisCecha);
                    }
                    //Wymiary
                    if (record.DimensionSplits != null)
                    {
                        var wymiar = zapis.Wymiar;

                        foreach (var dimensionSplit in record.DimensionSplits)
                        {
                            wymiar.Insert();
                            // Split amounts are written directly, and each dimension goes to its
                            // WYMIAR field, such as WYMIAR3 for Index 3.
                            wymiar["kwota"] = dimensionSplit.SplitValue.ToString();
                            foreach (var dimension in dimensionSplit.Dimensions)
                            {
                                wymiar[string.Format("WYMIAR{0}", dimension.Index)] = dimension.Value;
                            }
                        }

                        iDisposables.Add(wymiar);
                    }
                }

                // The register wrapper is taken even when no register rows are given, because the
                // rate positions below hang off it.
                rejestr = dokument.RejestrVAT;
                if (documentIssue.CurrencyVAT is not null)
                {
                    var pozycjaVAT = rejestr.PozycjaVAT;
                    // MoveKursVAT selects the VAT rate position before its fields are set; TypExt
                    // is the integer value of the VAT enum member written as text.
                    pozycjaVAT.MoveKursVAT();
                    SetValue(x => pozycjaVAT["TypExt"] = x, ((int)enumCurrencyRateTypeVAT.VAT).ToString());
                    SetValue(x => pozycjaVAT["Nazwa"] = x, documentIssue.CurrencyVAT.Currency);
                    SetValue(x => pozycjaVAT["Wartosc"] = x, documentIssue.CurrencyVAT.CurrencyRate?.ToString());
                    // .Date drops the time part of the rate table date before it is written.
                    SetValue(x => pozycjaVAT["Data"] = x, documentIssue.CurrencyVAT.CurrencyRateTableDate?.Date);
                    SetValue(x => pozycjaVAT["ExtId"] = x, documentIssue.CurrencyVAT.CurrencyRateTableId?.ToString());
                    vatPositionDisposables.Add(pozycjaVAT);
                }
                if (documentIssue.CurrencyCIT_PIT is not null)
                {
                    var pozycjaVAT = rejestr.PozycjaVAT;
                    // The CIT/PIT rate position is selected with MoveKursCITPIT and filled the
                    // same way as the VAT one, with its own TypExt value.
                    pozycjaVAT.MoveKursCITPIT();
                    SetValue(x => pozycjaVAT["TypExt"] = x, ((int)enumCurrencyRateTypeVAT.CIT_PIT).ToString());
                    SetValue(x => pozycjaVAT["Nazwa"] = x, documentIssue.CurrencyCIT_PIT.Currency);
                    SetValue(x => pozycjaVAT["Wartosc"] = x, documentIssue.CurrencyCIT_PIT.CurrencyRate?.ToString());
                    SetValue(x => pozycjaVAT["Data"] = x, documentIssue.CurrencyCIT_PIT.CurrencyRateTableDate?.Date);
                    SetValue(x => pozycjaVAT["ExtId"] = x, documentIssue.CurrencyCIT_PIT.CurrencyRateTableId?.ToString());
                    vatPositionDisposables.Add(pozycjaVAT);
                }
                if (documentIssue.VatRegisters is not null)
                {
                    foreach (var documentVatRegister in documentIssue.VatRegisters)
                    {
                        // Each register row always gets its definition id; every other field goes
                        // through SetValue, covering PLN and currency amounts, OSS country and
                        // delivery data, contractor and dates.
                        rejestr.Insert();
                        rejestr["def"] = documentVatRegister.DefinitionId;
                        SetValue(x => rejestr["nienaliczany"] = x, documentVatRegister.Chargable);
                        SetValue(x => rejestr["typabc"] = (int)x, documentVatRegister.Type);
                        SetValue(x => rejestr["netto"] = x, documentVatRegister.NetValuePLN?.ToString());
                        SetValue(x => rejestr["vat"] = x, documentVatRegister.VatValuePLN?.ToString());
                        SetValue(x => rejestr["brutto"] = x, documentVatRegister.GrossValuePLN?.ToString());
                        SetValue(x => rejestr["nettoWaluta"] = x, documentVatRegister.NetValue?.ToString());
                        SetValue(x => rejestr["vatWaluta"] = x, documentVatRegister.VatValue?.ToString());
                        SetValue(x => rejestr["bruttoWaluta"] = x, documentVatRegister.GrossValue?.ToString());
                        SetValue(x => rejestr["ue"] = x, documentVatRegister.UE);
                        SetValue(x => rejestr["usluga"] = x, documentVatRegister.Service);
                        SetValue(x => rejestr["okres"] = x, documentVatRegister.Period);
                        SetValue(x => rejestr["oczek"] = (int)x, documentVatRegister.PeriodType);
                        SetValue(x => rejestr["znacznik"] = x, documentVatRegister.Marker);
                        SetValue(x => rejestr["pozNum"] = x, documentVatRegister.SplitNo);
                        SetValue(x => rejestr["kontrahent"] = x, documentVatRegister.ContractorPosition);
                        SetValue(x => rejestr["datadok"] = x, documentVatRegister.DocumentDate);
                        SetValue(x => rejestr["dataWS"] = x, documentVatRegister.ReceiptDate);
                        SetValue(x => rejestr["krajDostawy"] = x, documentVatRegister.OssDeliveryCountry);
                        SetValue(x => rejestr["krajWysylki"] = x, documentVatRegister.OssShippingCountry);
                        SetValue(x => rejestr["korektaOSS"] = x, documentVatRegister.OssCorrectionDate);
                        SetValue(x => rejestr["rodzajDostawy"] = x, documentVatRegister.OssDeliveryKind);

                        if (documentVatRegister.JPK_V7ProductGroups != null)
                        {
                            string value = string.Empty;
                            foreach (Enum flag in Enum<enumJPK_V7ProductGroup>.GetFlags(documentVatRegister.JPK_V7ProductGroups.Value).Where(x => (int)(enumJPK_V7ProductGroup)x != 0))
                            {
                                value += $"{flag.ToString()},";
                            }
                            value = value.TrimEnd(',');
                            rejestr["JPK_V7"] = value;
                        }

                        if (!string.IsNullOrWhiteSpace(documentVatRegister.VatRate))
                        {
                            // Same rate-code rule as purchase invoices: ZW, NP and BP in any case
                            // map to -1, -2 and -3, and other text is written unchanged.
                            if ("ZW".Equals(documentVatRegister.VatRate, StringComparison.InvariantCultureIgnoreCase))
                            {
                                rejestr["stawka"] = -1;
                            }
                            else if ("NP".Equals(documentVatRegister.VatRate, StringComparison.InvariantCultureIgnoreCase))
                            {
                                rejestr["stawka"] = -2;
                            }
                            else if ("BP".Equals(documentVatRegister.VatRate, StringComparison.InvariantCultureIgnoreCase))
                            {
                                rejestr["stawka"] = -3;
                            }
                            else
                            {
                                rejestr["stawka"] = documentVatRegister.VatRate;
                            }
                        }
                    }
                }

                //Transakcje rozliczane
                if (documentIssue.Transactions is not null)
                {
                    transakcja = dokument.Transakcja;
                    foreach (var transaction in documentIssue.Transactions)
                    {
                        transakcja.Insert();
                        // Document-level transactions take the same field set as record-level
                        // ones, written into the document's own transaction collection.
                        SetValue(x => transakcja["transakcja"] = x, transaction.TransactionId);
                        SetValue(x => transakcja["kurs"] = x, transaction.CurrencyRate?.ToString());
                        SetValue(x => transakcja["waluta"] = x, transaction.Currency);
                        SetValue(x => transakcja["kwota"] = x, transaction.ValuePLN?.ToString());
                        SetValue(x => transakcja["kwota_w"] = x, transaction.Value?.ToString());
                        SetValue(x => transakcja["ustawowe"] = (int)x, transaction.InterestType);
                        SetValue(x => transakcja["stopa"] = x, transaction.InterestRate?.ToString());
                        SetValue(x => transakcja["zaliczka"] = x, transaction.Advance);
                        SetValue(x => transakcja["termin"] = x, transaction.MaturityDate);
                        SetValue(x => transakcja["podstawaRKP"] = x, transaction.RKP?.ToString());
                        SetValue(x => transakcja["rachBenef"] = x, transaction.BankAccountId?.ToString());
                        SetValue(x => transakcja["znacznik"] = x, transaction.Marker?.ToString());
                    }
                }

                //Rozliczenia
                if (documentIssue.Settlements is not null)
                {
                    rozliczenie = dokument.Rozliczenie;
                    foreach (var settlement in documentIssue.Settlements)
                    {
                        rozliczenie.Insert();
                        // Document-level settlements take the same field set as record-level ones.
                        SetValue(x => rozliczenie["transakcja"] = x, settlement.TransactionId);
                        SetValue(x => rozliczenie["kurs"] = x, settlement.CurrencyRate?.ToString());
                        SetValue(x => rozliczenie["waluta"] = x, settlement.Currency);
                        SetValue(x => rozliczenie["kwota"] = x, settlement.ValuePLN?.ToString());
                        SetValue(x => rozliczenie["kwota_w"] = x, settlement.Value?.ToString());
                        SetValue(x => rozliczenie["kursWO"] = x, settlement.CurrencyRateForeign?.ToString());
                        SetValue(x => rozliczenie["walutaObca"] = x, settlement.CurrencyForeign);
                        SetValue(x => rozliczenie["rozliczonoWO"] = x, settlement.ValueForeign?.ToString());
                        SetValue(x => rozliczenie["dokRozliczany"] = x, settlement.SettledDocument);
                    }
                }

                //Powiązania
                if (documentIssue.Relations is not null)
                {
                    // Each relation row gets number, date and contractor written directly, without
                    // SetValue.
                    powiazania = dokument.Powiazanie;
                    foreach (var documentRelation in documentIssue.Relations)
                    {
                        powiazania.Insert();
                        powiazania["numerDok"] = documentRelation.DocumentNumber;
                        powiazania["dataDok"] = documentRelation.DocumentDate;
                        powiazania["kontrahent"] = documentRelation.ContractorPosition;
                    }
                }

                // Same finish as the predefined paths: validate, map messages, insert unless only
                // validating, with exceptions handed to ExceptionError.
                try
                {
                    dokument.Validate();
                    _messages = documentErrorMapper.Map(fkMessageQueue);

                    if (!onlyValidate)
                    {
                        nErr = dokument.Insert();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionError(ex);
                }

                if (!onlyValidate)
                {
                    // A missing id after insert adds nErr and each queued message under the Insert
                    // key, and the ModelState check below then throws.
                    id = dokument["id"];
                    if (id <= 0)
                    {
                        CustomError("Insert", string.Format("Nie udało się pobrać identyfikatora utworzonego dokumentu. Metoda zwróciła błąd [{0}].", nErr));
                        for (int i = 0; i < fkMessageQueue.Count(); i++)
                        {
                            CustomError("Insert", fkMessageQueue[i]);
                        }
                    };
                }

                if (!ModelState.IsValid)
                {
                    throw new ModelStateIsInvalidException(ModelState);
                }
            }
            finally
            {
                // Relations, settlements, transactions, rate positions, the register and record
                // wrappers are disposed before the records, features, document and error queue.
                powiazania?.Dispose();
                rozliczenie?.Dispose();
                transakcja?.Dispose();
                vatPositionDisposables.ForEach(x => { x?.Dispose(); });
                rejestr?.Dispose();
                iDisposables.ForEach(x => { x?.Dispose(); });
                zapis?.Dispose();
                cecha?.Dispose();
                dokument?.Dispose();
                fkMessageQueue?.Dispose();
            }
        }, new CancellationToken());

        // The result list is built after the action returns; in validation mode the identifier
        // keeps id -1.
        messages = new();
        if (_messages is not null && _messages.Count > 0) messages.AddRange(_messages);
        documentIdentifier = new(id, documentIssue.YearId);
    }

    #endregion CustomDocument

    #endregion Documents

    #region Feature

    /// <summary>
    /// Returns all document types from the adapter, without a year check.
    /// </summary>
    public List<DocumentType> GetDocumentTypes()
    {
        var documentTypeModels = documentTypeDataAdapter.Value.GetList();

        return documentTypeMapper.Map(documentTypeModels);
    }

    /// <summary>
    /// Returns the document types for one year after checking that the year exists.
    /// </summary>
    public List<DocumentType> GetDocumentTypes(int yearId)
    {
        if (yearDataAdapter.Value.IsExist(yearId) < 0)
        {
            throw new YearNotFoundException(yearId);
        }

        var documentTypeModels = documentTypeDataAdapter.Value.GetListByYearOid(yearId);

        return documentTypeMapper.Map(documentTypeModels);
    }

    /// <summary>
    /// Returns all document-level features from the adapter, across years.
    /// </summary>
    public List<Feature> GetDocumentFeatures()
    {
        var featureModels = featureDataAdapter.Value.GetListOfDocuments();

        return featureMapper.Map(featureModels);
    }

    /// <summary>
    /// Returns the document-level features for one year after the year check.
    /// </summary>
    public List<Feature> GetDocumentFeatures(int yearId)
    {
        if (yearDataAdapter.Value.IsExist(yearId) < 0)
        {
            throw new YearNotFoundException(yearId);
        }

        var featureModels = featureDataAdapter.Value.GetListOfDocuments(yearId);

        return featureMapper.Map(featureModels);
    }

    /// <summary>
    /// Returns all record-level features from the adapter.
    /// </summary>
    public List<Feature> GetDocumentRecordFeatures()
    {
        var featureModels = featureDataAdapter.Value.GetListOfDocumentRecords();

        return featureMapper.Map(featureModels);
    }

    /// <summary>
    /// Returns the record-level features for one year after the year check.
    /// </summary>
    public List<Feature> GetDocumentRecordFeatures(int yearId)
    {
        if (yearDataAdapter.Value.IsExist(yearId) < 0)
        {
            throw new YearNotFoundException(yearId);
        }

        var featureModels = featureDataAdapter.Value.GetListOfDocumentRecords(yearId);

        return featureMapper.Map(featureModels);
    }

    #endregion Feature

    #region Marker

    /// <summary>
    /// Returns the document markers read by the document adapter.
    /// </summary>
    public List<Marker> GetMarkers()
    {
        var markerModels = documentDataAdapter.Value.GetMarkers();

        return markerMapper.Map(markerModels);
    }

    /// <summary>
    /// Returns the transaction markers, read by a separate adapter query.
    /// </summary>
    public List<Marker> GetTransactionMarkers()
    {
        var markerModels = documentDataAdapter.Value.GetTransactionMarkers();

        return markerMapper.Map(markerModels);
    }

    #endregion Marker

    #region GetPagedDocuments

    /// <summary>
    /// Builds a page by combining one page of list elements with a total count taken from a
    /// separate call that gets no page arguments; the mapper puts both into the Page result.
    /// </summary>
    public Page<DocumentListElement> GetPagedDocument(int page, int limitPerPage, enumOrderByType orderByType)
    {
        var documentListElementModels = documentDataAdapter.Value.GetPagedDocument(page, limitPerPage, orderByType);
        var count = documentDataAdapter.Value.GetDocumentsCount();

        return documentMapper.MapPagedDocument(page, limitPerPage, orderByType, documentListElementModels, count);
    }

    #endregion GetPagedDocuments

    #region GetDocumentTransactions

    /// <summary>
    /// Returns transactions matching the filter. The ModelState check comes first, then the year,
    /// then the contractor is resolved from the filter before the query runs.
    /// </summary>
    public List<TransactionDocument> GetDocumentTransactions(FilterDocumentTransactions filterDocumentTransactions)
    {
        if (!ModelState.IsValid)
        {
            throw new ModelStateIsInvalidException(ModelState);
        }

        if (yearDataAdapter.Value.IsExist(filterDocumentTransactions.YearId) < 0)
        {
            throw new YearNotFoundException(filterDocumentTransactions.YearId);
        }

        int? contractorId = null;
        // Contractor lookups run in order: code, then position, then NIP, and each later one runs
        // only when no earlier one produced a value. Example: a code lookup returning 0 has a
        // value, so position and NIP are skipped and the check below throws.
        if (!string.IsNullOrEmpty(filterDocumentTransactions.ContractorCode))
        {
            contractorId = isExistDataAdapter.Value.IsContractorExistByCode(filterDocumentTransactions.ContractorCode);
        }

        // A null position compares as false here, so the .Value below only runs for a positive
        // position.
        if (!contractorId.HasValue && filterDocumentTransactions.ContractorPosition > 0)
        {
            contractorId = isExistDataAdapter.Value.IsContractorExistByPosition(filterDocumentTransactions.ContractorPosition.Value);
        }

        if (!contractorId.HasValue && !string.IsNullOrEmpty(filterDocumentTransactions.ContractorNip))
        {
            contractorId = isExistDataAdapter.Value.IsContractorExistByNip(filterDocumentTransactions.ContractorNip);
        }

        // Any contractor criterion that ends with no id or an id of 0 throws
        // ContractorNotFoundException; with no criterion given, contractorId stays null and is
        // passed on to the query as null.
        if ((!string.IsNullOrEmpty(filterDocumentTransactions.ContractorCode)
            || filterDocumentTransactions.ContractorPosition > 0
            || !string.IsNullOrEmpty(filterDocumentTransactions.ContractorNip))
            && (!contractorId.HasValue || contractorId == 0))
        {
            throw new ContractorNotFoundException();
        }

        return GetDocumentTransactions(filterDocumentTransactions, contractorId);
    }

    /// <summary>
    /// Passes document number, year, resolved contractor id, maturity date and visibility to the
    /// adapter query and maps the settlement rows into transaction documents.
    /// </summary>
    private List<TransactionDocument> GetDocumentTransactions(FilterDocumentTransactions filterDocumentTransactions, int? contractorId)
    {
        List<DocumentSettlementModel> transactions = documentDataAdapter.Value.RetrieveTransactions(filterDocumentTransactions.DocumentNumber, filterDocumentTransactions.YearId,
            contractorId, filterDocumentTransactions.MaturityDate, filterDocumentTransactions.TransactionVisibility);
        return transactionDocumentMapper.Map(transactions);
    }

    #endregion GetDocumentTransactions
}
