/*
 * Checks a sale-invoice issue request and, unless onlyValidate is set, writes it as a new document
 * into the "{YearId}:BUFOR" buffer through a pooled ITG connection. The checks run first, and any
 * error left in ModelState throws ModelStateIsInvalidException before a connection is used. Inside
 * the pooled action the header is filled, then features, records with their own settlements,
 * transactions, features and dimension splits, then VAT registers and document-level transactions
 * and settlements. Validate runs next, followed by Insert when saving, and a finally block
 * disposes each ITG object created. Results leave through out parameters: messages mapped from the
 * ITG error queue and an identifier of the new id and YearId.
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

/// <summary>
/// Faktura sprzedaży (FA): zapis i walidacja przez ITG, jak faktura zakupu (FZ) w DocumentService.cs.
/// </summary>
public partial class DocumentService
{
    /// <summary>
    /// onlyValidate runs the same filling and Validate but skips Insert and the id read, so
    /// documentIdentifier then carries id -1. Both out parameters are assigned only after
    /// PerformAction returns normally.
    /// </summary>
    private void saveOrValidate(Interface.FKF.Documents.ViewModels.Issue.SaleInvoice.DocumentIssue documentIssue, bool onlyValidate, out DocumentIdentifier documentIdentifier, out List<DocumentMessage> messages)
    {
        // id keeps -1 unless the saving path reads dokument["id"]. nErr keeps -1 unless Insert
        // returns, and it is quoted in the error text when no id comes back.
        int id = -1, nErr = -1;
        // Starts empty so that, if Validate throws before the queue is mapped, no messages are
        // returned.
        List<DocumentMessage> _messages = new();

        // Records is handed to validatePredefined as a list of IDocumentRecordIssue. A null
        // Records throws ArgumentNullException from Cast here.
        var records = documentIssue.Records.Cast<IDocumentRecordIssue>().ToList();
        // Only VAT_Sale and VAT_MarginSale are passed as the accepted document characters for this
        // invoice kind.
        validatePredefined(documentIssue, records, new enumFKDocumentCharacter[] { enumFKDocumentCharacter.VAT_Sale, enumFKDocumentCharacter.VAT_MarginSale });

        // Each record with non-null DimensionSplits must have split values that sum exactly to its
        // ValuePLN, compared as decimals. For example, 33.33 + 33.33 + 33.34 against 100.00
        // passes, while three splits of 33.33 (99.99) fail. An empty list sums to 0, so it passes
        // only for a ValuePLN of 0. FullKey builds the error key from Records[i] and
        // DimensionSplits, so it names the record by index.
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

        // The type code is resolved for the document's year. A null mapper result reports TypeCode
        // as not found. Otherwise IsSmeProcedure is refused unless the type's character is
        // VAT_MarginSale.
        DocumentTypeModel documentTypeModel = documentTypeDataAdapter.Value.GetObject(documentIssue.TypeCode, documentIssue.YearId);
        DocumentType _dt = documentTypeMapper.Map(documentTypeModel);
        if (_dt is null)
        {
            NotFound(nameof(documentIssue.TypeCode));
        }
        else if (_dt.Character != enumFKDocumentCharacter.VAT_MarginSale && documentIssue.IsSmeProcedure)
        {
            CustomError(nameof(documentIssue.TypeCode), @$"Dla dokumentu: '{documentIssue.TypeCode}', pole IsSmeProcedure nie może być zaznaczone.");
        }

        // Stops here, before any ITG connection is used, if any check so far left ModelState
        // invalid.
        if (!ModelState.IsValid)
        {
            throw new ModelStateIsInvalidException(ModelState);
        }

        // A newly constructed CancellationToken can never be cancelled, so this call cannot be
        // stopped through its token.
        itgConnectionPool.PerformAction(service =>
        {
            // Declared before the try so that the finally can dispose whichever objects were
            // created before a failure, each one null-checked.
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
                // Set before the document is created. datawpr below reads CurrentDate back, so the
                // entry date becomes IssueDate.
                service.BtDatabase.CurrentDate = documentIssue.IssueDate;

                fkMessageQueue = service.CreateDocErrors();
                // The document is opened in the year's buffer; for example, YearId 2024 gives
                // "2024:BUFOR".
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

                // Currency fields are written only when Currency is non-empty. A rate or table id
                // of 0 or less is left unset, while the rate type is always sent with a currency.
                if (!string.IsNullOrEmpty(documentIssue.Currency))
                {
                    dokument["waluta"] = documentIssue.Currency;
                    if (documentIssue.CurrencyRate > 0)
                    {
                        // decimal.ToString() uses the current thread culture, so the decimal
                        // separator of kurs and of the amounts below follows that culture.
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
                // The SME flag is sent as the string "1" or "0".
                dokument["proceduraSME"] = (documentIssue.IsSmeProcedure) ? "1" : "0";

                // A null JPK_V7Attributes leaves the field untouched. Otherwise the names of the
                // flags returned by GetFlags, minus any whose value is 0, are joined with commas:
                // flags X and Y give "X,Y", and no remaining flag gives an empty string.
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

                // Each Insert is followed by the assignments for that row. The record, dimension,
                // VAT register, transaction and settlement collections below follow the same
                // order.
                if (documentIssue.Features != null)
                {
                    cecha = dokument.Cecha;
                    foreach (int feature in documentIssue.Features)
                    {
                        cecha.Insert();
                        cecha["typ"] = feature;
                    }
                }

                // Every record writes its synthetic account, while analytic levels 1 to 5 are
                // written only when greater than 0.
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

                    // Records repeat the header's currency rule. The currency amount wkwota, taken
                    // from Value, is sent only with a currency, while the PLN amount kwota is
                    // always sent.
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

                        zapis["wkwota"] = record.Value.ToString();
                    }

                    zapis["kwota"] = record.ValuePLN.ToString();
                    zapis["opis"] = record.Description.SafeNull();
                    zapis["typopisu"] = (int)record.DescriptionKind;
                    // ParallelType is written only when its numeric value is above 0.
                    if ((int)record.ParallelType > 0)
                    {
                        zapis["zapisRownolegly"] = (int)record.ParallelType;
                    }

                    //Rozliczenia
                    if (record.Settlements != null)
                    {
                        // Each record gets its own sub-collection object. It is kept in
                        // iDisposables because the local goes out of scope with each record, and
                        // it is disposed in the finally.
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
                            // Record features are written with rodzaj 1, whereas document features
                            // above set only typ.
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
                                // Each dimension goes into a column named from its Index; for
                                // example, Index 3 writes WYMIAR3. The split's kwota is its
                                // SplitValue.
                                zapisWymiar[string.Format("WYMIAR{0}", dimension.Index)] =
                                    dimension.Value;
                            }
                        }

                        iDisposables.Add(zapisWymiar);
                    }
                }

                //Rejestr VAT
                iDokRejestrVAT = dokument.RejestrVAT;
                // One VAT register row per entry. Net, VAT and gross PLN amounts are sent as
                // given, without being recomputed from each other.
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
                        // Produces the same comma-joined flag names as the header's JPK_V7 field,
                        // here written on each register row.
                        foreach (Enum flag in Enum<enumJPK_V7ProductGroup>.GetFlags(rejestr.JPK_V7ProductGroups.Value).Where(x => (int)(enumJPK_V7ProductGroup)x != 0))
                        {
                            value += $"{flag.ToString()},";
                        }
                        value = value.TrimEnd(',');

                        iDokRejestrVAT["JPK_V7"] = value;
                    }

                    // A blank VatRate leaves stawka unset. "ZW", "NP" and "BP" in any case become
                    // -1, -2 and -3, and any other text such as "23" is passed through unchanged.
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
                    rozliczenie = dokument.Rozliczenie;
                    foreach (var settlement in documentIssue.Settlements)
                    {
                        rozliczenie.Insert();
                        fillRozliczenie(rozliczenie, settlement);
                    }
                }

                // Any exception from Validate, the mapping or Insert goes to ExceptionError. The
                // method then carries on to the id check and the final ModelState check instead of
                // leaving.
                try
                {
                    dokument.Validate();
                    // The queue is mapped before Insert. Messages that Insert adds reach the
                    // caller only through the errors below, when no id comes back.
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
                    // A saved document must report a positive id. Otherwise an error quoting nErr
                    // is added, plus one more error for each queued message. If Insert threw, nErr
                    // is still -1 and the text shows [-1].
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

                // Throws from inside the action, and the finally block below still disposes the
                // ITG objects.
                if (!ModelState.IsValid)
                {
                    throw new ModelStateIsInvalidException(ModelState);
                }
            }
            finally
            {
                // Objects are disposed in reverse order of creation: document-level children, then
                // record-level ones, the records, the features, the document itself, and the error
                // queue last.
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

        // messages is always a new, non-null list holding a copy of the mapped messages.
        messages = new();
        if (_messages is not null && _messages.Count > 0) messages.AddRange(_messages);
        // The identifier pairs the id with YearId, and the id is -1 when only validating.
        documentIdentifier = new(id, documentIssue.YearId);

    }
}
