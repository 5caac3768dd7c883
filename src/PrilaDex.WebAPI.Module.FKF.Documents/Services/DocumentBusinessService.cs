/*
 * Creates a new accounting document from a business-level issue request and returns its new id
 * together with its year id. The public SaveNew resolves everything the request leaves open: the
 * document type settings, the fiscal year, the document type and its character, the accounting
 * scheme, the contractor position and an optional verification feature. It then maps these into a
 * DocumentIssue for the private SaveNew. The private SaveNew checks that the year and contractor
 * exist. Inside a pooled connection action it fills the header, records, VAT rows, transactions
 * and relations of an interface document, validates and inserts it, and releases every interface
 * object in a finally block. Failed setting lookups throw FkSetting exceptions, and an invalid
 * ModelState throws ModelStateIsInvalidException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.ITGConnection.Interfaces;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Common.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Business;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom;
using Unity;
using PrilaDex.WebAPI.Base.ExtensionMethods;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Interface.Attributes;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.Enums.FKConfigurator;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Common.Helpers;
using PrilaDex.WebAPI.Module.FKF.Documents.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;
using PrilaDex.WebAPI.Interface.FKF.Common.ViewModels;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services
{
    public class DocumentBusinessService : FKValidationService, IDocumentBusinessService
    {
        /// <summary>
        /// Each Lazy adapter is only created on its first Value access, so featureDataAdapter is
        /// never built unless a request asks for manual verification.
        /// </summary>
        private readonly Lazy<DocumentTypeDataAdapter> documentTypeDataAdapter;
        private readonly Lazy<Module.FKF.Common.DataAdapters.YearDataAdapter> yearDataAdapter;
        private readonly Lazy<Module.FKF.Common.DataAdapters.IsExistDataAdapter> isExistDataAdapter;
        private readonly Lazy<FkSettingsDataAdapter> fkSettingsDataAdapter;
        private readonly Lazy<FeatureDataAdapter> featureDataAdapter;
        private readonly IUnityContainer unityContainer;
        private readonly IItgConnectionPool itgConnectionPool;
        private readonly IDocumentErrorMapper documentErrorMapper;
        private readonly IDocumentTypeMapper documentTypeMapper;
        private readonly IBusinessDocumentMapper businessDocumentMapper;
        private readonly ICommonService commonService;

        public DocumentBusinessService(Lazy<DocumentTypeDataAdapter> documentTypeDataAdapter, Lazy<Module.FKF.Common.DataAdapters.YearDataAdapter> yearDataAdapter, Lazy<Module.FKF.Common.DataAdapters.IsExistDataAdapter> isExistDataAdapter, Lazy<FkSettingsDataAdapter> fkSettingsDataAdapter, Lazy<FeatureDataAdapter> featureDataAdapter, IUnityContainer unityContainer, IItgConnectionPool itgConnectionPool, IDocumentErrorMapper documentErrorMapper, IDocumentTypeMapper documentTypeMapper, IBusinessDocumentMapper businessDocumentMapper, ICommonService commonService)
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
        /// The character argument is the character the caller expects; a document type whose stored
        /// character differs is rejected below.
        /// </summary>
        public DocumentIdentifier SaveNew(BusinessDocumentIssue documentIssue, enumFKDocumentCharacter character)
        {
            int? verificationFeatureId = null;

            // This must run before the type code is chosen, because a blank DocumentType on the
            // request falls back to the Code of the settings found here.
            var documentTypeSettings = GetDocumentTypeSettings(documentIssue);

            // 1. odczyt danych z bazy zwiazanych z przychodzacym zapytaniem
            var documentType = string.IsNullOrWhiteSpace(documentIssue.DocumentType) ? documentTypeSettings.Code : documentIssue.DocumentType;
            // The year is resolved from IssueDate, or from today's date when IssueDate is null,
            // and its Id scopes the document type lookup and the final mapping.
            var year = commonService.GetYear(issueDate: documentIssue.IssueDate ?? DateTime.Now.Date);

            var documentTypeModel = documentTypeDataAdapter.Value.GetObject(documentType, year.Id);
            var documentTypeViewModel = documentTypeMapper.Map(documentTypeModel);

            // When no type is found, only NotFound is called and the method goes on, so
            // documentTypeViewModel can still be null later; the mapping call below covers that
            // with a fallback to the requested character.
            if (documentTypeViewModel == null)
            {
                NotFound("DocumentType");
            }
            else if (documentTypeViewModel.Character != enumFKDocumentCharacter.InvoicePurchase && documentTypeViewModel.Character != enumFKDocumentCharacter.InvoiceSale && documentTypeViewModel.Character != enumFKDocumentCharacter.FreeDocumentPurchase && documentTypeViewModel.Character != enumFKDocumentCharacter.FreeDocumentSale)
            {
                // Only four characters are supported: purchase and sale invoices and purchase and
                // sale free documents. The message lists their Polish names, read from the
                // EnumPolishName attribute.
                CustomError("DocumentType", $"Nieobsługiwany charakter typu dokumentu. Obsługiwane charaktery typów dokumentów: [{enumFKDocumentCharacter.InvoicePurchase.GetAttributeDescription<EnumPolishName>()}, {enumFKDocumentCharacter.InvoiceSale.GetAttributeDescription<EnumPolishName>()}, {enumFKDocumentCharacter.FreeDocumentPurchase.GetAttributeDescription<EnumPolishName>()}, {enumFKDocumentCharacter.FreeDocumentSale.GetAttributeDescription<EnumPolishName>()}].");
            }
            else if (documentTypeViewModel.Character != character)
            {
                // Reached only when the type has a supported character that still differs from the
                // one passed in, for example a sale invoice type used on a purchase call.
                CustomError("DocumentType", "Niewspierany charakter typu dokumentu");
            }

            // The scheme name falls back to the resolved document type code when the request names
            // no scheme, and exactly one scheme must match.
            var accountingSchemeSettings = GetAccountingSchemeSettings(documentIssue, documentType);
            var contractorPosition = GetContractorPosition(documentIssue);

            // verificationFeatureId stays null unless manual verification is requested, and also
            // when the feature list is null or no name matches.
            if (documentIssue.ForManualVerification)
            {
                var documentFeatures = featureDataAdapter.Value.GetListOfDocuments(year.Id);
                // The feature name is compared with the settings' DocumentFeatureForVerification
                // ignoring case, and the first match's Oid is taken.
                verificationFeatureId = documentFeatures?.FirstOrDefault(x => string.Equals(x.Name, documentTypeSettings.DocumentFeatureForVerification, StringComparison.InvariantCultureIgnoreCase))?.Oid;
            }

            // documentTypeViewModel?.Character ?? character keeps the mapping from failing when
            // the type lookup returned null.
            return this.SaveNew(this.businessDocumentMapper.Map(documentIssue, documentTypeViewModel?.Character ?? character, accountingSchemeSettings, documentTypeSettings, contractorPosition, verificationFeatureId, year.Id));
        }

        private DocumentIdentifier SaveNew(DocumentIssue documentIssue)
        {
            // 2. walidacja
            var id = -1;
            // id and nErr are captured by the lambda below and written inside it; -1 is what is
            // returned or reported if they are never assigned.
            var nErr = -1;

            List<Interface.FKF.Documents.ViewModels.DocumentMessage> _messages = new List<Interface.FKF.Documents.ViewModels.DocumentMessage>();

            // ValidatePredefined throws straight away on a missing year or contractor. The
            // ModelState check after it throws before any connection work starts.
            ValidatePredefined(documentIssue);

            if (!ModelState.IsValid)
            {
                throw new ModelStateIsInvalidException(ModelState);
            }

            // 3. pakowanie widoku do interface'owego obiektu dokumentu
            itgConnectionPool.PerformAction(service =>
            {
                
                // These are declared outside try so the finally block can dispose whichever of
                // them were created before a failure.
                CDocErrors errors = null;
                CPDokument fDokument = null;
                CPZapis fZapis = null;
                CRejestrVAT fRejestrVat = null;
                CPTransakcja fTransakcja = null;
                CPPowiazanie fPowiazanie = null;
                List<IDisposable> toDispose = new List<IDisposable>();

                try
                {
                    // CurrentDate is set to the issue date first, because datawpr below reads it
                    // back from the database object.
                    service.BtDatabase.CurrentDate = documentIssue.IssueDate;
                    errors = service.CreateDocErrors();
                    // The document is opened in the buffer of the given year, for example YearId 7
                    // gives "7:BUFOR".
                    fDokument = service.CreateAndOpenDokument($"{documentIssue.YearId}:BUFOR");

                    fDokument["skrot"] = documentIssue.TypeCode;
                    fDokument["nazwa"] = documentIssue.DocumentNumber;
                    fDokument["kontrahent"] = documentIssue.ContractorPosition;
                    fDokument["tresc"] = documentIssue.Content.SafeNull();
                    fDokument["datawpr"] = service.BtDatabase.CurrentDate; // obiekt interface uzupelnia na obecna date
                    fDokument["datadok"] = documentIssue.DocumentDate.SafeSqlDateTimeOrNow();
                    fDokument["dataoper"] = documentIssue.OperationDate.SafeSqlDateTimeOrNow();
                    fDokument["dataokr"] = documentIssue.PeriodDate.SafeSqlDateTimeOrNow();
                    fDokument["datawpl"] = documentIssue.ReceiptDate.SafeSqlDateTimeOrNow();

                    // Currency fields are written only for a non-empty currency code. The rate is
                    // written only when it is positive; otherwise the interface keeps its own
                    // default.
                    if (!string.IsNullOrEmpty(documentIssue.Currency))
                    {
                        fDokument["waluta"] = documentIssue.Currency;
                        if (documentIssue.CurrencyRate > default(decimal)) fDokument["kurs"] = documentIssue.CurrencyRate.ToString(); // domyslnie 1 - dla waluty
                        fDokument["typkursu"] = 3;
                    }

                    fDokument["znacznik"] = documentIssue.Marker;
                    fDokument["mppFlags"] = (int)documentIssue.SplitPaymentType;

                    // Set flags become a comma-separated list of their names; any flag whose value
                    // is zero is skipped and the trailing comma is trimmed. For example, two set
                    // flags A and B give "A,B", and no set flags give an empty string.
                    if (documentIssue.JPK_V7Attributes != null)
                    {
                        var stringJPKV7 = string.Empty;
                        foreach (var attribute in Enum<enumJPK_V7DocumentAttribute>.GetFlags(documentIssue.JPK_V7Attributes.Value).Where(x => ((int)(enumJPK_V7DocumentAttribute)x) != 0))
                        {
                            stringJPKV7 += $"{attribute.ToString()},";
                        }

                        stringJPKV7 = stringJPKV7.TrimEnd(',');
                        fDokument["JPK_V7"] = stringJPKV7;
                    }

                    if (documentIssue.Features != null)
                    {
                        // Each feature inserts a new row and sets its typ. The object returned by
                        // fDokument.Cecha on each pass is added to toDispose so it is released in
                        // finally.
                        foreach (var feature in documentIssue.Features)
                        {
                            var docFeature = fDokument.Cecha;
                            docFeature.Insert();
                            docFeature["typ"] = feature;
                            toDispose.Add(docFeature);
                        }
                    }

                    // One record cursor is reused: each Insert starts a new row, and the field
                    // writes after it apply to that row.
                    fZapis = fDokument.Zapis;
                    foreach (var r in documentIssue.Records)
                    {
                        fZapis.Insert();
                        fZapis["synt"] = r.Account.Synthetic;
                        // Analytic levels are written only when greater than zero, so a level of 0
                        // leaves that position unset on the record.
                        if (r.Account.Analytic1 > 0)
                            fZapis["poz1"] = r.Account.Analytic1;
                        if (r.Account.Analytic2 > 0)
                            fZapis["poz2"] = r.Account.Analytic2;
                        if (r.Account.Analytic3 > 0)
                            fZapis["poz3"] = r.Account.Analytic3;
                        if (r.Account.Analytic4 > 0)
                            fZapis["poz4"] = r.Account.Analytic4;
                        if (r.Account.Analytic5 > 0)
                            fZapis["poz5"] = r.Account.Analytic5;
                        fZapis["pozycja"] = r.No;
                        fZapis["rozbicie"] = r.SplitNo;
                        fZapis["strona"] = (int)r.Side;

                        // Currency records repeat the header currency and rate and carry the
                        // foreign value in wkwota. kwota below always holds the PLN value.
                        if (!string.IsNullOrEmpty(documentIssue.Currency))
                        {
                            fZapis["waluta"] = documentIssue.Currency;
                            if (documentIssue.CurrencyRate > default(decimal)) fZapis["kurs"] = documentIssue.CurrencyRate.ToString(); // domyslnie 1 - dla waluty
                            fZapis["typkursu"] = 3;
                            fZapis["wkwota"] = r.Value.ToString();
                        }

                        fZapis["kwota"] = r.ValuePLN.ToString(); // domyslnie 0 - dla pustuch

                        fZapis["opis"] = r.Description.SafeNull();
                        fZapis["typopisu"] = 1;

                        // The parallel record type is written only when it is above None.
                        if (r.ParallelType > enumParallelType.None)
                            fZapis["zapisRownolegly"] = (int)r.ParallelType;

                        // Record-level transactions use the record's own Transakcja cursor. It is
                        // added to toDispose once per record, after all its rows are filled.
                        if (r.Transactions != null)
                        {
                            var fTransaction = fZapis.Transakcja;
                            foreach (var transaction in r.Transactions)
                            {
                                fTransaction.Insert();
                                FillTranskakcja(fTransaction, transaction);
                            }
                            toDispose.Add(fTransaction);
                        }

                        // rozbicie na wymiary
                        if (r.DimensionSplits != null)
                        {
                            // Each split inserts a row with its amount and writes every dimension
                            // to a column named from its Index; for example Index 2 goes to
                            // "WYMIAR2".
                            var fDimension = fZapis.Wymiar;
                            foreach (var split in r.DimensionSplits)
                            {
                                fDimension.Insert();
                                fDimension["kwota"] = split.SplitValue.ToString();
                                foreach (var dimension in split.Dimensions)
                                {
                                    fDimension[$"WYMIAR{dimension.Index}"] = dimension.Value;
                                }
                            }
                            toDispose.Add(fDimension);
                        }
                    }

                    // One VAT register cursor is reused, with one inserted row per entry of
                    // VatRegisters.
                    fRejestrVat = fDokument.RejestrVAT;

                    foreach (var vat in documentIssue.VatRegisters)
                    {
                        fRejestrVat.Insert();
                        fRejestrVat["def"] = vat.DefinitionId;
                        fRejestrVat["netto"] = vat.NetValuePLN.ToString();
                        fRejestrVat["vat"] = vat.VatValuePLN.ToString();
                        fRejestrVat["brutto"] = vat.GrossValuePLN.ToString();
                        fRejestrVat["typabc"] = 1;
                        fRejestrVat["okres"] = vat.Period;
                        fRejestrVat["oczek"] = 0;

                        if (vat.JPK_V7ProductGroups != null)
                        {
                            var stringJPKV7 = string.Empty;
                            // Product group flags are joined the same way as the document's JPK_V7
                            // attributes: zero-valued flags are skipped and names are
                            // comma-separated.
                            foreach (var productGroup in Enum<enumJPK_V7ProductGroup>.GetFlags(vat.JPK_V7ProductGroups.Value).Where(x => ((int)(enumJPK_V7ProductGroup)x) != 0))
                            {
                                stringJPKV7 += $"{productGroup.ToString()},";
                            }

                            stringJPKV7 = stringJPKV7.TrimEnd(',');
                            fRejestrVat["JPK_V7"] = stringJPKV7;
                        }

                        // The rate codes are matched ignoring case: "ZW" maps to -1, "NP" to -2
                        // and "BP" to -3, and any other text is passed through unchanged. A blank
                        // rate leaves stawka unset.
                        if (!string.IsNullOrWhiteSpace(vat.VatRate))
                        {
                            if ("ZW".Equals(vat.VatRate, StringComparison.InvariantCultureIgnoreCase))
                            {
                                fRejestrVat["stawka"] = -1;
                            }
                            else if ("NP".Equals(vat.VatRate, StringComparison.InvariantCultureIgnoreCase))
                            {
                                fRejestrVat["stawka"] = -2;
                            }
                            else if ("BP".Equals(vat.VatRate, StringComparison.InvariantCultureIgnoreCase))
                            {
                                fRejestrVat["stawka"] = -3;
                            }
                            else
                            {
                                fRejestrVat["stawka"] = vat.VatRate;
                            }
                        }
                    }

                    // Document-level transactions are filled by the same FillTranskakcja used for
                    // record-level ones, on the document's own Transakcja cursor.
                    if (documentIssue.Transactions != null)
                    {
                        fTransakcja = fDokument.Transakcja;
                        foreach (var t in documentIssue.Transactions)
                        {
                            fTransakcja.Insert();
                            FillTranskakcja(fTransakcja, t);
                        }
                    }

                    if (documentIssue.Relations != null)
                    {
                        // Each relation row links the document to another document by number, date
                        // and contractor position.
                        fPowiazanie = fDokument.Powiazanie;
                        foreach (var relation in documentIssue.Relations)
                        {
                            fPowiazanie.Insert();
                            fPowiazanie["numerDok"] = relation.DocumentNumber;
                            fPowiazanie["dataDok"] = relation.DocumentDate;
                            fPowiazanie["kontrahent"] = relation.ContractorPosition;
                        }
                    }


                    try
                    {
                        // Validate fills the errors collection, which is mapped to messages before
                        // Insert runs. Insert's return value is kept in nErr for the message
                        // below.
                        fDokument.Validate();
                        _messages = documentErrorMapper.Map(errors);
                        nErr = fDokument.Insert();

                    }
                    catch (Exception ex)
                    {
                        // An exception from Validate, mapping or Insert goes to ExceptionError and
                        // does not stop the method, so the id check below still runs.
                        ExceptionError(ex);
                    }

                    // A non-positive id means the insert gave no document. The return code and
                    // each collected interface error are then added as Insert errors.
                    id = fDokument["id"];
                    if (id <= 0)
                    {
                        CustomError("Insert", $"Nie udało się pobrać identyfikatora utworzonego dokumentu. Metoda zwróciła błąd [{nErr}].");
                        for (int i = 0; i < errors.Count(); i++)
                        {
                            CustomError("Insert", errors[i]);
                        }
                    }

                    // Throwing here, inside try, still runs the finally block below, so the
                    // interface objects are released before the exception leaves the action.
                    if (!ModelState.IsValid)
                    {

                        throw new ModelStateIsInvalidException(ModelState);
                    }
                }
                finally
                {
                    // Child cursors are disposed first, then the cursors in toDispose, then the
                    // records, the document and finally the errors collection. Each one is skipped
                    // if it was never created.
                    if (fPowiazanie != null) ((IDisposable)fPowiazanie).Dispose();
                    if (fTransakcja != null) ((IDisposable)fTransakcja).Dispose();
                    if (fRejestrVat != null) ((IDisposable)fRejestrVat).Dispose();

                    toDispose.ForEach(x => x?.Dispose());

                    if (fZapis != null) ((IDisposable)fZapis).Dispose();
                    if (fDokument != null) ((IDisposable)fDokument).Dispose();
                    if (errors != null) ((IDisposable)errors).Dispose();
                }
            });

            // The id is the one read back from the interface document and is paired with the year
            // the document was created in.
            return new DocumentIdentifier(id, documentIssue.YearId);
        }

        /// <summary>
        /// kwota always gets the PLN value. kwota_w is written only when the currency value is
        /// positive, the marker only when it is non-null, and termin is always written from
        /// MaturityDate.
        /// </summary>
        private void FillTranskakcja(CPTransakcja transakcja, DocumentTransactionIssue transaction)
        {
            transakcja["kwota"] = transaction.ValuePLN.ToString();
            if (transaction.Value > default(decimal))
            {
                transakcja["kwota_w"] = transaction.Value.ToString();
            }
            transakcja["ustawowe"] = 0;

            if (transaction.Marker != null)
            {
                transakcja["znacznik"] = transaction.Marker.ToString();
            }

            transakcja["termin"] = transaction.MaturityDate.SafeSqlDateTimeOrNow();
        }

        /// <summary>
        /// Either check throws rather than recording an error. A null contractor position is
        /// checked as -1, and only a result above zero passes. The returned true is not used by the
        /// caller.
        /// </summary>
        private bool ValidatePredefined(DocumentIssue documentIssue)
        {
            if (yearDataAdapter.Value.IsExist(documentIssue.YearId) < 0)
            {
                throw new YearNotFoundException(documentIssue.YearId);
            }

            if (isExistDataAdapter.Value.IsContractorExistByPosition(documentIssue.ContractorPosition ?? -1) <= 0)
            {
                throw new ContractorNotFoundException(documentIssue.ContractorPosition, true);
            }

            return true;
        }

        /// <summary>
        /// Exactly one scheme must match the name: none throws FkSettingNotFoundException, and two
        /// or more throw FkSettingNotUniqueException with the count.
        /// </summary>
        private BusinessObjectAccountingSchemeModel GetAccountingSchemeSettings(BusinessDocumentIssue documentIssue, string documentType)
        {
            var name = string.IsNullOrWhiteSpace(documentIssue.AccountingScheme) ? documentType : documentIssue.AccountingScheme;
            var schemes = fkSettingsDataAdapter.Value.GetAccountingScheme(name);
            if (schemes.Count == 1)
            {
                return schemes[0];
            }
            else if (schemes.Count == 0)
            {
                throw new FkSettingNotFoundException($"Nie odnaleziono żądanego ustawienia schematu księgowań o kodzie [{name}].");
            }

            throw new FkSettingNotUniqueException($"Znaleziono więcej niż jedno ustawienie [{schemes.Count}] schematu księgowań o kodzie [{name}].");
        }

        /// <summary>
        /// The lookup is chosen by which fields are filled in. A blank type searches by feature, a
        /// blank feature searches by code, and both filled search by both. If both are blank, the
        /// feature branch runs with the blank feature. Each branch requires exactly one match and
        /// throws the not-found or not-unique exception otherwise.
        /// </summary>
        private BusinessObjectDocumentTypeModel GetDocumentTypeSettings(BusinessDocumentIssue doc)
        {
            if (string.IsNullOrWhiteSpace(doc.DocumentType))
            {
                List<BusinessObjectDocumentTypeModel> listOfDocumentTypesByFeature = fkSettingsDataAdapter.Value.GetDocumentTypeByFeature(doc.DocumentTypeFeature);

                if (listOfDocumentTypesByFeature.Count == 1)
                {
                    return listOfDocumentTypesByFeature[0];
                }
                else if (listOfDocumentTypesByFeature.Count == 0)
                {
                    throw new FkSettingNotFoundException($"Nie odnaleziono żądanego ustawienia typu dokumentu o cesze [{doc.DocumentTypeFeature}].");
                }

                throw new FkSettingNotUniqueException($"Znaleziono więcej niż jedno ustawienie [{listOfDocumentTypesByFeature.Count}] typu dokumentu o cesze [{doc.DocumentTypeFeature}].");
            }

            if (string.IsNullOrWhiteSpace(doc.DocumentTypeFeature))
            {
                List<BusinessObjectDocumentTypeModel> listOfDocumentTypesByCode = fkSettingsDataAdapter.Value.GetDocumentTypeByCode(doc.DocumentType);
                if (listOfDocumentTypesByCode.Count == 1)
                {
                    return listOfDocumentTypesByCode[0];
                }
                else if (listOfDocumentTypesByCode.Count == 0)
                {
                    throw new FkSettingNotFoundException($"Nie odnaleziono żądanego ustawienia typu dokumentu o kodzie [{doc.DocumentType}].");
                }

                throw new FkSettingNotUniqueException($"Znaleziono więcej niż jedno ustawienie [{listOfDocumentTypesByCode.Count}] typu dokumentu o kodzie [{doc.DocumentType}].");;
            }

            List<BusinessObjectDocumentTypeModel> listOfDocumentTypes = fkSettingsDataAdapter.Value.GetDocumentTypeByCodeAndFeature(doc.DocumentType, doc.DocumentTypeFeature);
            if (listOfDocumentTypes.Count == 1)
            {
                return listOfDocumentTypes[0];
            }
            else if (listOfDocumentTypes.Count == 0)
            {
                throw new FkSettingNotFoundException($"Nie odnaleziono żądanego ustawienia typu dokumentu o kodzie [{doc.DocumentType}] i cesze [{doc.DocumentTypeFeature}].");
            }

            throw new FkSettingNotUniqueException($"Znaleziono więcej niż jedno ustawienie [{listOfDocumentTypes.Count}] typu dokumentu o kodzie [{doc.DocumentType}] i cesze [{doc.DocumentTypeFeature}].");;
        }

        /// <summary>
        /// A position given on the request wins. Otherwise the contractor is looked up in the
        /// Company dictionary. A blank result throws ContractorPositionNotFoundException, and any
        /// other result goes through int.Parse, which throws FormatException on non-numeric text.
        /// </summary>
        private int GetContractorPosition(BusinessDocumentIssue documentIssue)
        {
            if (documentIssue.ContractorPosition != null)
            {
                return documentIssue.ContractorPosition.Value;
            }

            var position = fkSettingsDataAdapter.Value.GetPosition(documentIssue.Contractor, DictionaryType.Company);
            if (string.IsNullOrWhiteSpace(position))
            {
                throw new ContractorPositionNotFoundException(documentIssue.Contractor);
            }

            return int.Parse(position);
        }
    }
}
