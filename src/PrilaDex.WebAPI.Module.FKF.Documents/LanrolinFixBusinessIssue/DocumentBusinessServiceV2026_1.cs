/*
 * Turns a business document request into a new document written into a year's buffer over a pooled
 * connection. The public SaveNew resolves the document type settings, year, document type,
 * accounting scheme and contractor position, and checks the type's character. A mapper then builds
 * a DocumentIssueV2026_1, which the private SaveNew validates. Inside a connection callback it
 * fills the document's header, records, VAT registers, transactions and relations, then validates
 * and inserts it. Errors gather in the inherited ModelState and are raised as
 * ModelStateIsInvalidException; the result pairs the new id with the year id.
 */
using PrilaDex.WebAPI.Base.ExtensionMethods;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.Enums.FKConfigurator;
using PrilaDex.WebAPI.Interface.FKF.Common.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Business;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom;
using PrilaDex.WebAPI.ITGConnection.Interfaces;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Common.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Common.Helpers;
using PrilaDex.WebAPI.Module.FKF.Common.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Documents.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;

namespace PrilaDex.WebAPI.Module.FKF.Documents.LanrolinFixBusinessIssue
{
    public class DocumentBusinessServiceV2026_1 : FKValidationService
    {
        /// <summary>
        /// Each data adapter is wrapped in Lazy, so it is built only when its Value is first read,
        /// and requests that fail early never create the later ones.
        /// </summary>
        readonly Lazy<DocumentTypeDataAdapter> documentTypeDataAdapter;
        readonly Lazy<YearDataAdapter> yearDataAdapter;
        readonly Lazy<IsExistDataAdapter> isExistDataAdapter;
        readonly Lazy<FkSettingsDataAdapter> fkSettingsDataAdapter;
        readonly Lazy<FeatureDataAdapter> featureDataAdapter;
        readonly IUnityContainer unityContainer;
        readonly IItgConnectionPool itgConnectionPool;
        readonly IDocumentErrorMapper documentErrorMapper;
        readonly IDocumentTypeMapper documentTypeMapper;
        readonly BusinessDocumentMapperV2026_1 businessDocumentMapper;
        readonly ICommonService commonService;

        /// <summary>
        /// Stores the injected dependencies as given; none of them is checked for null here.
        /// </summary>
        public DocumentBusinessServiceV2026_1(Lazy<DocumentTypeDataAdapter> documentTypeDataAdapter, Lazy<YearDataAdapter> yearDataAdapter, Lazy<IsExistDataAdapter> isExistDataAdapter, Lazy<FkSettingsDataAdapter> fkSettingsDataAdapter, Lazy<FeatureDataAdapter> featureDataAdapter, IUnityContainer unityContainer, IItgConnectionPool itgConnectionPool, IDocumentErrorMapper documentErrorMapper, IDocumentTypeMapper documentTypeMapper, BusinessDocumentMapperV2026_1 businessDocumentMapper, ICommonService commonService)
        {
            this.unityContainer = unityContainer;
            this.itgConnectionPool = itgConnectionPool;
            this.documentTypeDataAdapter = documentTypeDataAdapter;
            this.yearDataAdapter = yearDataAdapter;
            this.isExistDataAdapter = isExistDataAdapter;
            this.fkSettingsDataAdapter = fkSettingsDataAdapter;
            this.featureDataAdapter = featureDataAdapter;
            this.documentErrorMapper = documentErrorMapper;
            this.documentTypeMapper = documentTypeMapper;
            this.businessDocumentMapper = businessDocumentMapper;
            this.commonService = commonService;
        }

        /// <summary>
        /// Resolves settings before anything else, because the document type code and the manual
        /// verification feature both come from the settings object. The type is loaded for the year
        /// of the issue date, and its character must be one of four supported ones and must also
        /// equal the character argument; otherwise an error is recorded through the base-class
        /// error methods.
        /// </summary>
        public DocumentIdentifier SaveNew(BusinessDocumentIssueV2026_1 documentIssue, enumFKDocumentCharacter character)
        {
            int? idDelta = null;
            var documentTypeSettings = this.GetDocumentTypeSettings(documentIssue);
            // An empty or whitespace DocumentType falls back to the settings Code, e.g.
            // DocumentType "  " with settings Code "X" looks up type "X".
            var documentType = string.IsNullOrWhiteSpace(documentIssue.DocumentType) ? documentTypeSettings.Code : documentIssue.DocumentType;
            // With no IssueDate the year is chosen from today's local date with the time part
            // dropped.
            var year = this.commonService.GetYear(documentIssue.IssueDate ?? DateTime.Now.Date);
            var documentTypeData = this.documentTypeDataAdapter.Value.GetObject(documentType, year.Id);
            var documentTypeModel = this.documentTypeMapper.Map(documentTypeData);
            // Checks run in order: missing type, then an unsupported character, then a supported
            // character that differs from the requested one, so only the first failing case is
            // reported.
            if (documentTypeModel == null)
                this.NotFound("DocumentType");
            else if (documentTypeModel.Character != enumFKDocumentCharacter.BookkeepingDocument
                && documentTypeModel.Character != enumFKDocumentCharacter.VATDocument
                && documentTypeModel.Character != enumFKDocumentCharacter.JournalDocument
                && documentTypeModel.Character != enumFKDocumentCharacter.Warrant)
            {
                // The Polish message lists the four supported characters using each enum value's
                // EnumPolishName description.
                this.CustomError("DocumentType", $"Nieobsługiwany charakter typu dokumentu. Obsługiwane charaktery typów dokumentów: [{enumFKDocumentCharacter.BookkeepingDocument.GetAttributeDescription<EnumPolishName>()}, {enumFKDocumentCharacter.VATDocument.GetAttributeDescription<EnumPolishName>()}, {enumFKDocumentCharacter.JournalDocument.GetAttributeDescription<EnumPolishName>()}, {enumFKDocumentCharacter.Warrant.GetAttributeDescription<EnumPolishName>()}].");
            }
            else if (documentTypeModel.Character != character)
                this.CustomError("DocumentType", $"Niewspierany charakter typu dokumentu");

            // The resolved type code doubles as the default scheme code when the request names no
            // accounting scheme.
            var accountingSchemeSettings = GetAccountingSchemeSettings(documentIssue, documentType);
            var contractorPosition = this.GetContractorPosition(documentIssue);
            // idDelta stays null unless manual verification is requested and a feature name
            // matches; it is then passed to the mapper.
            if (documentIssue.ForManualVerification)
            {
                // pobieram zadekretowane na wypadek gdybym chciał w ustawieniach typu dokumentu wprowadzić cechę do ręcznej weryfikacji dokumentów
                var zadekretowane = this.featureDataAdapter.Value.GetListOfDocuments(year.Id);
                // Names are compared ignoring case, so a setting "Weryfikacja" matches a listed
                // feature "WERYFIKACJA" and its Oid is taken; a null list or no match leaves
                // idDelta null.
                idDelta = zadekretowane?.FirstOrDefault(x => string.Equals(x.Name, documentTypeSettings.DocumentFeatureForVerification, StringComparison.InvariantCultureIgnoreCase))?.Oid;
            }

            // The character passed to the mapper comes from the loaded type model, not from the
            // method argument.
            return this.SaveNew(
                this.businessDocumentMapper.Map
                (
                    documentIssue: documentIssue,
                    character: documentTypeModel.Character,
                    accountingSchemeSettings: accountingSchemeSettings,
                    documentTypeSettings: documentTypeSettings,
                    contractorPosition: contractorPosition,
                    idDelta: idDelta,
                    yearId: year.Id
                )
            );
        }
        /// <summary>
        /// Runs ValidatePredefined and then the ModelState check before any connection is taken, so
        /// errors recorded by the public SaveNew stop the write here. The id is set inside the
        /// pooled callback through the closure and returned with the issue's YearId.
        /// </summary>
        DocumentIdentifier SaveNew(DocumentIssueV2026_1 documentIssue)
        {
            // Both start at -1; if Insert throws, nErr stays -1 and that value appears in the
            // error message below.
            int id = -1;
            int nErr = -1;
            List<DocumentMessage> _messages = new List<DocumentMessage>();

            this.ValidatePredefined(documentIssue: documentIssue);

            if (!this.ModelState.IsValid)
                throw new ModelStateIsInvalidException(modelState: this.ModelState);

            this.itgConnectionPool.PerformAction(service =>
            {
                // Declared outside the try so the finally block can dispose whichever objects were
                // created before a failure; any not yet created stay null.
                CDocErrors errors = default(CDocErrors);
                CPDokument document = default(CPDokument);
                CPZapis record = default(CPZapis);
                CRejestrVAT vatRegister = default(CRejestrVAT);
                CPTransakcja transaction = default(CPTransakcja);
                CPPowiazanie relation = default(CPPowiazanie);

                // Collects child objects created per feature, per record transaction and per
                // dimension split, which are disposed together in finally.
                List<IDisposable> toDispose = new List<IDisposable>();

                try
                {
                    // The current date is set before the document is created; datawpr later reads
                    // it back from the database object.
                    service.BtDatabase.CurrentDate = documentIssue.IssueDate;
                    errors = service.CreateDocErrors();
                    // The target is built from the year id, e.g. YearId 12 gives "12:BUFOR".
                    document = service.CreateAndOpenDokument(database: $"{documentIssue.YearId}:BUFOR");
                    document["skrot"] = documentIssue.TypeCode;
                    document["nazwa"] = documentIssue.DocumentNumber;
                    document["kontrahent"] = documentIssue.ContractorPosition;
                    document["tresc"] = documentIssue.Content.SafeNull();
                    document["dataWystawieniaKsef"] = documentIssue.IssueDateKSeF;
                    document["numerKsef"] = documentIssue.NumberKSeF;
                    document["datawpr"] = service.BtDatabase.CurrentDate;
                    document["datadok"] = documentIssue.DocumentDate.SafeSqlDateTimeOrNow();
                    document["dataoper"] = documentIssue.OperationDate.SafeSqlDateTimeOrNow();
                    document["dataokr"] = documentIssue.PeriodDate.SafeSqlDateTimeOrNow();
                    document["datawpl"] = documentIssue.ReceiptDate.SafeSqlDateTimeOrNow();
                    // Currency fields are written only when a currency is given; the rate is
                    // written only when positive, while typkursu is set whenever the currency is.
                    if (!string.IsNullOrEmpty(documentIssue.Currency))
                    {
                        document["waluta"] = documentIssue.Currency;
                        if (documentIssue.CurrencyRate > 0)
                        {
                            document["kurs"] = documentIssue.CurrencyRate.ToString();
                        }
                        document["typkursu"] = 3; //import tylko w tabeli
                    }
                    document["znacznik"] = documentIssue.Marker;
                    document["mppFlags"] = (int)documentIssue.SplitPaymentType;
                    // Each flag returned by GetFlags other than None is appended with a trailing
                    // comma and the final comma is trimmed, e.g. two flags A and B give "A,B"; if
                    // no flags remain an empty string is stored.
                    if (documentIssue.JPK_V7Attributes.HasValue)
                    {
                        var docs = string.Empty;
                        foreach (var item in Enum<enumJPK_V7DocumentAttribute>.GetFlags(documentIssue.JPK_V7Attributes.Value).Where(x => (enumJPK_V7DocumentAttribute)x != enumJPK_V7DocumentAttribute.None))
                        {
                            docs += $"{item.ToString()},";
                        }
                        docs = docs.TrimEnd(',');
                        document["JPK_V7"] = docs;
                    }
                    // The Cecha accessor is read again for every feature, each read is followed by
                    // Insert before typ is set, and each result is kept for disposal.
                    if (documentIssue.Features != null)
                    {
                        foreach (var item in documentIssue.Features)
                        {
                            var feature = document.Cecha;
                            feature.Insert();
                            feature["typ"] = item;
                            toDispose.Add(feature);
                        }
                    }
                    // One Zapis object is used for all records: each Insert starts a new row and
                    // the following assignments fill that row.
                    record = document.Zapis;
                    foreach (var item in documentIssue.Records)
                    {
                        record.Insert();

                        record["synt"] = item.Account.Synthetic;
                        // Analytic levels are written only when greater than zero, so a 0 leaves
                        // that level unset.
                        if (item.Account.Analytic1 > 0)
                            record["poz1"] = item.Account.Analytic1;
                        if (item.Account.Analytic2 > 0)
                            record["poz2"] = item.Account.Analytic2;
                        if (item.Account.Analytic3 > 0)
                            record["poz3"] = item.Account.Analytic3;
                        if (item.Account.Analytic4 > 0)
                            record["poz4"] = item.Account.Analytic4;
                        if (item.Account.Analytic5 > 0)
                            record["poz5"] = item.Account.Analytic5;
                        record["pozycja"] = item.No;
                        record["rozbicie"] = item.SplitNo;
                        record["strona"] = (int)item.Side;
                        // With a currency, wkwota takes the foreign amount, while kwota below
                        // always takes the PLN amount.
                        if (!string.IsNullOrEmpty(documentIssue.Currency))
                        {
                            record["waluta"] = documentIssue.Currency;
                            if (documentIssue.CurrencyRate > 0)
                            {
                                record["kurs"] = documentIssue.CurrencyRate.ToString();
                            }
                            record["typkursu"] = 3; //import tylko w tabeli
                            record["wkwota"] = item.Value.ToString();
                        }
                        record["kwota"] = item.ValuePLN.ToString();
                        record["opis"] = item.Description.SafeNull();
                        record["typopisu"] = 1;
                        // zapisRownolegly is written only for parallel types above Single.
                        if (item.ParallelType > enumParallelType.Single)
                            record["zapisRownolegly"] = (int)item.ParallelType;

                        // The record's Transakcja object is read once per record, receives one row
                        // per transaction and is then kept for disposal.
                        if (item.Transactions != null)
                        {
                            CPTransakcja recordTransaction = record.Transakcja;
                            foreach (var transakcjaissue in item.Transactions)
                            {
                                recordTransaction.Insert();
                                this.FillTranskakcja(transakcja: recordTransaction, transaction: transakcjaissue);
                            }
                            toDispose.Add(recordTransaction);

                        }
                        // Each dimension split adds a row with its amount, and each dimension goes
                        // into a column named from its index, e.g. Index 2 writes WYMIAR2.
                        if (item.DimensionSplits != null)
                        {
                            CPWymiar wymiar = null;
                            wymiar = record.Wymiar;
                            foreach (var itemDimensionSplit in item.DimensionSplits)
                            {
                                wymiar.Insert();
                                wymiar["kwota"] = itemDimensionSplit.SplitValue.ToString();
                                foreach (var itemWymiar in itemDimensionSplit.Dimensions)
                                {
                                    wymiar[$"WYMIAR{itemWymiar.Index}"] = itemWymiar.Value;
                                }
                            }
                            toDispose.Add(wymiar);
                        }
                    }
                    // Every VAT row is written with typabc 1 and oczek 0 regardless of the input.
                    vatRegister = document.RejestrVAT;
                    foreach (var item in documentIssue.VatRegisters)
                    {
                        vatRegister.Insert();
                        vatRegister["def"] = item.DefinitionId;
                        vatRegister["netto"] = item.NetValuePLN.ToString();
                        vatRegister["vat"] = item.VatValuePLN.ToString();
                        vatRegister["brutto"] = item.GrossValuePLN.ToString();
                        vatRegister["typabc"] = 1;
                        vatRegister["okres"] = item.Period;
                        vatRegister["oczek"] = 0;

                        // Product groups are joined the same way as the document's JPK_V7 flags,
                        // skipping None and trimming the last comma.
                        if (item.JPK_V7ProductGroups.HasValue)
                        {
                            var docs = string.Empty;
                            foreach (var kind in Enum<enumJPK_V7ProductGroup>.GetFlags(item.JPK_V7ProductGroups.Value).Where(x => (enumJPK_V7ProductGroup)x != enumJPK_V7ProductGroup.None))
                            {
                                docs += $"{kind.ToString()},";
                            }
                            docs = docs.TrimEnd(',');
                            vatRegister["JPK_V7"] = docs;
                        }

                        // A blank rate leaves stawka unset; ZW, NP and BP map to -1, -2 and -3
                        // ignoring case, and any other text is stored as given, e.g. "23".
                        if (!string.IsNullOrWhiteSpace(item.VatRate))
                        {

                            if ("ZW".Equals(item.VatRate, StringComparison.InvariantCultureIgnoreCase))
                                vatRegister["stawka"] = -1;
                            else if ("NP".Equals(item.VatRate, StringComparison.InvariantCultureIgnoreCase))
                                vatRegister["stawka"] = -2;
                            else if ("BP".Equals(item.VatRate, StringComparison.InvariantCultureIgnoreCase))
                                vatRegister["stawka"] = -3;
                            else
                                vatRegister["stawka"] = item.VatRate;
                        }
                    }
                    // Document-level transactions reuse FillTranskakcja, the same filler as the
                    // record-level ones.
                    if (documentIssue.Transactions != null)
                    {
                        transaction = document.Transakcja;
                        foreach (var item in documentIssue.Transactions)
                        {
                            transaction.Insert();
                            this.FillTranskakcja(transakcja: transaction, transaction: item);
                        }
                    }
                    // Relations are written only when the list is given; each Insert starts a row
                    // for one related document.
                    if (documentIssue.Relations != null)
                    {
                        relation = document.Powiazanie;
                        foreach (var powiazaniaissue in documentIssue.Relations)
                        {
                            relation.Insert(); //tworzenie nowego wiersza
                            relation["numerDok"] = powiazaniaissue.DocumentNumber;
                            relation["dataDok"] = powiazaniaissue.DocumentDate;
                            relation["kontrahent"] = powiazaniaissue.ContractorPosition;
                        }
                    }

                    // Validate, mapping of the error collection and Insert run together; any
                    // exception goes to ExceptionError instead of leaving the callback, and the id
                    // is still read afterwards.
                    try
                    {
                        document.Validate();
                        _messages = this.documentErrorMapper.Map(errors: errors);
                        nErr = document.Insert();
                    }
                    catch (Exception ex)
                    {
                        this.ExceptionError(exception: ex);
                    }
                    // The new id is read from the document's id field once Insert has run.
                    id = (int)document["id"];

                    // A non-positive id records one error carrying the Insert result and then one
                    // error per entry in the error collection.
                    if (id <= 0)
                    {
                        this.CustomError(propertyName: nameof(document.Insert), errorMessage: $"Nie udało się pobrać identyfikatora utworzonego dokumentu. Metoda zwróciła błąd [{nErr}].");
                        for (int i = 0; i < errors.Count(); i++)
                        {
                            CDocError item = errors[i];
                            this.CustomError(propertyName: nameof(document.Insert), errorMessage: item);
                        }
                    }

                    // Throwing here ends the callback, so the method returns an identifier only
                    // when no error was recorded.
                    if (!this.ModelState.IsValid)
                        throw new ModelStateIsInvalidException(modelState: this.ModelState);

                }
                finally
                {
                    // Child objects are disposed before the document that produced them and the
                    // error collection last; null checks cover objects never created because of an
                    // earlier failure.
                    relation?.Dispose();
                    transaction?.Dispose();
                    vatRegister?.Dispose();
                    toDispose.ForEach(x => x?.Dispose());
                    record?.Dispose();
                    document?.Dispose();
                    errors?.Dispose();
                }


            });
            // The id is the value captured by the callback, paired with the year the document was
            // written to.
            return new DocumentIdentifier(id, documentIssue.YearId);
        }
        /// <summary>
        /// Writes one transaction row: kwota always takes the PLN amount, kwota_w only a positive
        /// foreign amount, ustawowe is fixed at 0, znacznik is written only when a marker is set,
        /// and termin comes from the maturity date.
        /// </summary>
        void FillTranskakcja(CPTransakcja transakcja, DocumentTransactionIssue transaction)
        {
            transakcja["kwota"] = transaction.ValuePLN.ToString();
            if (transaction.Value > 0)
            {
                transakcja["kwota_w"] = transaction.Value.ToString();
            }
            transakcja["ustawowe"] = 0;
            if (transaction.Marker.HasValue)
                transakcja["znacznik"] = transaction.Marker.ToString();
            transakcja["termin"] = transaction.MaturityDate.SafeSqlDateTimeOrNow();
        }

        /// <summary>
        /// Throws when the year check returns a negative value or the contractor check returns zero
        /// or less, and returns true otherwise. A missing contractor position is checked as -1,
        /// e.g. null ContractorPosition is looked up as position -1.
        /// </summary>
        bool ValidatePredefined(DocumentIssue documentIssue)
        {
            if (this.yearDataAdapter.Value.IsExist(yearId: documentIssue.YearId) < 0)
                throw new YearNotFoundException(documentIssue.YearId);

            var contractorPositionExists = this.isExistDataAdapter.Value.IsContractorExistByPosition(contractorPosition: documentIssue.ContractorPosition.GetValueOrDefault(defaultValue: -1));
            if (contractorPositionExists <= 0)
                throw new ContractorNotFoundException(contractorPosition: documentIssue.ContractorPosition, byPosition: true);

            return true;
        }

        /// <summary>
        /// Requires exactly one scheme setting for the code: none throws FkSettingNotFoundException
        /// and several throw FkSettingNotUniqueException with the count. A blank AccountingScheme
        /// with type code "X" looks up scheme "X".
        /// </summary>
        BusinessObjectAccountingSchemeModel GetAccountingSchemeSettings(BusinessDocumentIssue documentIssue, string documentType)
        {
            string schemeCode = string.IsNullOrWhiteSpace(documentIssue.AccountingScheme) ? documentType : documentIssue.AccountingScheme;

            var accSchemeSets = this.fkSettingsDataAdapter.Value.GetAccountingScheme(schemeCode);

            if (accSchemeSets.Count == 1)
                return accSchemeSets[0];
            else if (accSchemeSets.Count == 0)
                throw new FkSettingNotFoundException($"Nie odnaleziono żądanego ustawienia schematu księgowań o kodzie [{schemeCode}].");
            else
                throw new FkSettingNotUniqueException($"Znaleziono więcej niż jedno ustawienie [{accSchemeSets.Count}] schematu księgowań o kodzie [{schemeCode}].");
        }
        /// <summary>
        /// Picks the lookup by what the request gives: only a feature, only a code, or both. Each
        /// branch needs exactly one match, throwing not-found on zero and not-unique with the count
        /// on more. When both are blank, the first branch runs with the blank feature.
        /// </summary>
        BusinessObjectDocumentTypeModel GetDocumentTypeSettings(BusinessDocumentIssue doc)
        {
            if (string.IsNullOrWhiteSpace(doc.DocumentType))
            {
                var docTypeSetByFeature = this.fkSettingsDataAdapter.Value.GetDocumentTypeByFeature(doc.DocumentTypeFeature);
                if (docTypeSetByFeature.Count == 1)
                    return docTypeSetByFeature[0];
                else if (docTypeSetByFeature.Count == 0)
                    throw new FkSettingNotFoundException($"Nie odnaleziono żądanego ustawienia typu dokumentu o cesze [{doc.DocumentTypeFeature}].");
                else
                    throw new FkSettingNotUniqueException($"Znaleziono więcej niż jedno ustawienie [{docTypeSetByFeature.Count}] typu dokumentu o cesze [{doc.DocumentTypeFeature}].");
            }
            else if (string.IsNullOrWhiteSpace(doc.DocumentTypeFeature))
            {
                var docTypeSetByCode = this.fkSettingsDataAdapter.Value.GetDocumentTypeByCode(doc.DocumentType);
                if (docTypeSetByCode.Count == 1)
                    return docTypeSetByCode[0];
                else if (docTypeSetByCode.Count == 0)
                    throw new FkSettingNotFoundException($"Nie odnaleziono żądanego ustawienia typu dokumentu o kodzie [{doc.DocumentType}].");
                else
                    throw new FkSettingNotUniqueException($"Znaleziono więcej niż jedno ustawienie [{docTypeSetByCode.Count}] typu dokumentu o kodzie [{doc.DocumentType}].");
            }
            else
            {
                var docTypeSet = this.fkSettingsDataAdapter.Value.GetDocumentTypeByCodeAndFeature(doc.DocumentType, doc.DocumentTypeFeature);
                if (docTypeSet.Count == 1)
                    return docTypeSet[0];
                else if (docTypeSet.Count == 0)
                    throw new FkSettingNotFoundException($"Nie odnaleziono żądanego ustawienia typu dokumentu o kodzie [{doc.DocumentType}] i cesze [{doc.DocumentTypeFeature}].");
                else
                    throw new FkSettingNotUniqueException($"Znaleziono więcej niż jedno ustawienie [{docTypeSet.Count}] typu dokumentu o kodzie [{doc.DocumentType}] i cesze [{doc.DocumentTypeFeature}].");
            }
        }
        /// <summary>
        /// An explicit ContractorPosition is returned as is; otherwise the contractor is looked up
        /// in the contractor dictionary. A blank lookup result throws
        /// ContractorPositionNotFoundException, and a numeric result such as "125" becomes 125,
        /// while non-numeric text makes int.Parse throw FormatException.
        /// </summary>
        int GetContractorPosition(BusinessDocumentIssue documentIssue)
        {
            if (documentIssue.ContractorPosition.HasValue)
                return documentIssue.ContractorPosition.Value;
            var result = this.fkSettingsDataAdapter.Value.GetPosition(documentIssue.Contractor, DictionaryType.TYPE_KONTRAHENT);
            if (string.IsNullOrWhiteSpace(result))
                throw new ContractorPositionNotFoundException(documentIssue.Contractor);

            return int.Parse(result);
        }
    }
}
