/*
 * Turns a business document issue, together with accounting-scheme and document-type settings,
 * into a DocumentIssue with VAT register entries, correction relations, features and posting
 * records. Map first stores the call's settings in fields that the private helpers read. It then
 * fills the header, asks MapVatRegisters and MapCorrections for their lists, and takes
 * intermediate records from MapRecords, which it orders by position and converts into numbered
 * records. Account and dimension templates contain hash tokens resolved from document fields, the
 * settings adapter and the additional-dictionary configuration. Adapter lookups are cached for the
 * life of the instance, and unresolvable tokens throw module exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.Enums.FKConfigurator;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Business;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom;
using PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Documents.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;
using Lorvomex.WebAPI.FK.Configurator.DataTransfer;
using Lorvomex.WebAPI.FK.Configurator.Utils;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services.Mappers
{
    /// <summary>
    /// One instance carries state between Map and its helpers through fields, and keeps its two
    /// lookup caches across every Map call it serves.
    /// </summary>
    public class BusinessDocumentMapper : IBusinessDocumentMapper
    {
        /// <summary>
        /// Resolved only on the first lookup; it supplies dictionary positions, dimension values
        /// and the dimension existence check.
        /// </summary>
        private readonly Lazy<FkSettingsDataAdapter> fkSettingsDataAdapter;
        private readonly Lazy<Repository> _repository;
        private List<AdditionalDictionaryElement> _additionalDictionaryElementsConfig;

        /// <summary>
        /// Fetched from the repository on first access and reused afterwards; a null result from
        /// the repository is not stored, so it would be fetched again on the next access.
        /// </summary>
        private List<AdditionalDictionaryElement> AdditionalDictionaryElementsConfig =>
            _additionalDictionaryElementsConfig ?? (_additionalDictionaryElementsConfig = _repository.Value.RetrieveAdditionalDictionaryElements());

        /// <summary>
        /// Cache of account-segment lookups keyed by (hash code, source value) and filled by
        /// TryGetPosition. Entries are never cleared, so a value resolved once is reused by later
        /// documents mapped with this instance.
        /// </summary>
        private Dictionary<(string, string), string> accounts = new Dictionary<(string, string), string>();
        /// <summary>
        /// Separate cache for dimension lookups, filled by TryGetDimension, because the adapter
        /// resolves dimensions through a different call than account positions.
        /// </summary>
        private Dictionary<(string, string), string> dimensions = new Dictionary<(string, string), string>();

        /// <summary>
        /// These four fields are overwritten at the start of each Map call. MapCorrections,
        /// MapRecords, MapVatRegisters and ReplaceAccountHashes read them instead of taking
        /// parameters, so they only work after Map has assigned them.
        /// </summary>
        private int contractorPosition;
        private enumFKDocumentCharacter character;
        private BusinessObjectAccountingSchemeModel accountingSchemeSettings;
        private BusinessObjectDocumentTypeModel documentTypeSettings;

        /// <summary>
        /// Both dependencies are wrapped in Lazy, so building a mapper touches neither the
        /// repository nor the settings adapter.
        /// </summary>
        public BusinessDocumentMapper(Lazy<FkSettingsDataAdapter> fkSettingsDataAdapter, Lazy<Repository> repository)
        {
            this.fkSettingsDataAdapter = fkSettingsDataAdapter;
            _repository = repository;
        }

        /// <summary>
        /// Builds the output in a fixed sequence: header fields, VAT registers, correction
        /// relations, type code fallback and feature, then records. Records come from MapRecords,
        /// are regrouped by position, and become DocumentRecordIssue entries numbered by position
        /// (No) and by order within it (SplitNo). yearId and contractorPosition are copied as
        /// given.
        /// </summary>
        public DocumentIssue Map(BusinessDocumentIssue documentIssue, enumFKDocumentCharacter character, BusinessObjectAccountingSchemeModel accSettings, BusinessObjectDocumentTypeModel dtSettings, int contractorPosition, int? featureId, int yearId)
        {
            // The collections start empty rather than null. The document-level Transactions list
            // gets nothing here, because transactions are attached to individual records further
            // down.
            var modelDocument = new DocumentIssue
            {
                VatRegisters = new List<DocumentVatRegisterIssue>(),
                Records = new List<DocumentRecordIssue>(),
                Relations = new List<DocumentRelationIssue>(),
                Transactions = new List<DocumentTransactionIssue>(),
                Features = new List<int>()
            };

            // Must happen before the Map* helpers below run, since they read these fields.
            this.contractorPosition = contractorPosition;
            this.character = character;
            accountingSchemeSettings = accSettings;
            documentTypeSettings = dtSettings;

            modelDocument.ContractorPosition = contractorPosition;
            modelDocument.YearId = yearId;
            modelDocument.Marker = documentIssue.Marker;
            modelDocument.DocumentNumber = documentIssue.DocumentNumber;
            modelDocument.TypeCode = documentIssue.DocumentType;
            // A missing issue date falls back to today's local date without a time part.
            modelDocument.IssueDate = documentIssue.IssueDate ?? DateTime.Now.Date;
            modelDocument.OperationDate = documentIssue.OperationDate;
            modelDocument.ReceiptDate = documentIssue.ReceiptDate;
            modelDocument.DocumentDate = documentIssue.DocumentDate;
            modelDocument.Currency = documentIssue.Currency;
            modelDocument.CurrencyRate = documentIssue.CurrencyRate;
            modelDocument.SplitPaymentType = documentIssue.SplitPaymentType;
            // The enum's default value means no attribute and is sent as null.
            modelDocument.JPK_V7Attributes = documentTypeSettings.JPK_V7DocumentAttribute == default ? (enumJPK_V7DocumentAttribute?)null : documentTypeSettings.JPK_V7DocumentAttribute;

            // Placeholders are replaced in the order #D, #O, #K, #N. A null date, description or
            // number removes its placeholder, since String.Replace with a null replacement deletes
            // matches; a null contractor becomes an empty string, and a null Content stays null.
            modelDocument.Content = documentTypeSettings.Content?
                .Replace("#D", documentIssue.DocumentDate?.ToString("yyyy-MM-dd"))
                .Replace("#O", documentIssue.Description)
                .Replace("#K", documentIssue.Contractor ?? string.Empty)
                .Replace("#N", documentIssue.DocumentNumber);

            // Uses the issue's own IssueDate, not the today fallback set above. A period setting
            // outside these four leaves PeriodDate unset.
            if (documentTypeSettings.DocumentPeriodType == SettingPeriodType.IssueDate)
                modelDocument.PeriodDate = documentIssue.IssueDate;
            else if (documentTypeSettings.DocumentPeriodType == SettingPeriodType.DocumentDate)
                modelDocument.PeriodDate = documentIssue.DocumentDate;
            else if (documentTypeSettings.DocumentPeriodType == SettingPeriodType.OperationDate)
                modelDocument.PeriodDate = documentIssue.OperationDate;
            else if (documentTypeSettings.DocumentPeriodType == SettingPeriodType.ReceiptDate)
                modelDocument.PeriodDate = documentIssue.ReceiptDate;

            // Both helpers depend on documentTypeSettings and character having been assigned
            // above.
            modelDocument.VatRegisters.AddRange(MapVatRegisters(documentIssue));
            modelDocument.Relations.AddRange(MapCorrections(documentIssue));

            if (string.IsNullOrWhiteSpace(modelDocument.TypeCode))
                modelDocument.TypeCode = documentTypeSettings.Code; // necessary to fill for 'VatRegistries' documents type!

            // At most one feature is added, and none when featureId is null.
            if (featureId.HasValue)
                modelDocument.Features.Add(featureId.Value);

            // MapRecords already numbers its records with consecutive positions from 1. Here they
            // are regrouped so that each position's records appear together in a fixed order.
            var records = MapRecords(documentIssue);
            var sortedRecords = new List<RecordModel>();
            if (records.Count > 0)
            {
                // The Count check keeps Max from running on an empty list, which would throw.
                // Numbers that have no records add nothing.
                for (var i = 1; i <= records.Max(x => x.Position); i++)
                {
                    // Within a position, records are ordered by side and then by kind, following
                    // the enums' underlying values.
                    var toAdd = records.Where(x => x.Position == i).OrderBy(x => x.Side).ThenBy(x => x.Kind).ToList();

                    //Jeśli na pozycji jest tylko jeden zapis po stronie Ma, przenosimy go na drugie miejsce
                    if (toAdd.Count > 2)
                    {
                        // This only applies with three or more records. For example, a position
                        // sorted as [X, Y, single credit] becomes [X, credit, Y]; with two records
                        // the sorted order stands.
                        if (toAdd.Count(x => x.Side == SettingSide.Credit) == 1)
                        {
                            var wrongSideElement = toAdd.FirstOrDefault(x => x.Side == SettingSide.Credit);
                            toAdd.Remove(wrongSideElement);
                            toAdd.Insert(1, wrongSideElement);
                        }
                    }

                    sortedRecords.AddRange(toAdd);
                }
            }

            // splitNo counts records within a position and restarts at 0 when the position
            // changes. prevPosition starts at 0, which no record has since positions start at 1,
            // so the first record always triggers the reset.
            int splitNo = 0, prevPosition = 0;
            foreach (var record in sortedRecords)
            {
                var modelRecord = new DocumentRecordIssue
                {
                    Account = new DocumentRecordAccountIssue()
                };

                // Adds a non-blank dimension to the record's first split. It reads
                // DimensionSplits[0], so it must only be called after that list is created further
                // down.
                void tryAddDimension(string dimValue, int dimIndex)
                {
                    if (!string.IsNullOrWhiteSpace(dimValue))
                        modelRecord.DimensionSplits[0].Dimensions.Add(new DocumentRecordDimensionIssue { Index = dimIndex, Value = dimValue });
                }

                //Ustalenie kolejności nr operacji (SplitNo) przy zmianie nr strony
                if (prevPosition != record.Position)
                {
                    splitNo = 0;
                    prevPosition = record.Position;
                }
                modelRecord.No = prevPosition;
                // Example: records at positions 1, 1, 1, 2 get (No, SplitNo) pairs (1,0), (1,1),
                // (1,2), (2,0).
                modelRecord.SplitNo = splitNo++;

                modelRecord.Side = record.Side;
                modelRecord.Value = record.Value;
                modelRecord.ValuePLN = record.ValuePLN;
                // A mode outside the four listed leaves ParallelType at its default value.
                switch (record.ParallelWriteMode)
                {
                    case ParallelWriteMode.NotPass: modelRecord.ParallelType = enumParallelType.NotPass; break;
                    case ParallelWriteMode.OnlyPass: modelRecord.ParallelType = enumParallelType.OnlyPass; break;
                    case ParallelWriteMode.PurchaseVat: modelRecord.ParallelType = enumParallelType.PurchaseVat; break;
                    case ParallelWriteMode.SalesVat: modelRecord.ParallelType = enumParallelType.SalesVat; break;
                }
                // Account strings are split on dashes, and up to six segments fill Synthetic and
                // Analytic1 to Analytic5. Example: "201-3-15" sets Synthetic 201, Analytic1 3,
                // Analytic2 15. A segment that is not an integer leaves its field unset while
                // later segments still apply, and segments beyond the sixth are ignored.
                var accountParts = record.Account.Split('-');
                if (accountParts.Length >= 1 && int.TryParse(accountParts[0], out var synthetic)) //null jest parsowane wiec mozna tak
                    modelRecord.Account.Synthetic = synthetic;
                if (accountParts.Length >= 2 && int.TryParse(accountParts[1], out var analytic1))
                    modelRecord.Account.Analytic1 = analytic1;
                if (accountParts.Length >= 3 && int.TryParse(accountParts[2], out var analytic2))
                    modelRecord.Account.Analytic2 = analytic2;
                if (accountParts.Length >= 4 && int.TryParse(accountParts[3], out var analytic3))
                    modelRecord.Account.Analytic3 = analytic3;
                if (accountParts.Length >= 5 && int.TryParse(accountParts[4], out var analytic4))
                    modelRecord.Account.Analytic4 = analytic4;
                if (accountParts.Length >= 6 && int.TryParse(accountParts[5], out var analytic5))
                    modelRecord.Account.Analytic5 = analytic5;

                // Record descriptions use the document placeholders plus #T (position product) and
                // #P (position description). Expansion splits on '#': each segment after the first
                // begins with the placeholder letter, and the rest of that segment is kept as
                // literal text.
                if (record.Description != null)
                {
                    var descriptionParts = record.Description.Split('#');
                    string descS = descriptionParts[0];
                    if (descriptionParts.Length > 1)
                    {
                        for (int k = 1; k < descriptionParts.Length; k++)
                        {
                            if (descriptionParts[k].Length > 0)
                            {
                                // Example: "Sale #N for #K" splits into ["Sale ", "N for ", "K"]
                                // and yields "Sale " + document number + " for " + contractor. An
                                // unknown letter keeps '#' and the whole segment. An empty
                                // segment, from "##" or a trailing '#', keeps a single '#'.
                                switch (descriptionParts[k][0])
                                {
                                    case 'O': descS = descS + documentIssue.Description + descriptionParts[k].Substring(1); break;
                                    case 'N': descS = descS + documentIssue.DocumentNumber + descriptionParts[k].Substring(1); break;
                                    case 'K': descS = descS + (documentIssue.Contractor ?? string.Empty) + descriptionParts[k].Substring(1); break;
                                    case 'D': descS = descS + documentIssue.DocumentDate?.ToString("yyyy-MM-dd") + descriptionParts[k].Substring(1); break;
                                    case 'T': descS = descS + record.PositionProduct + descriptionParts[k].Substring(1); break;
                                    case 'P': descS = descS + record.PositionDescription + descriptionParts[k].Substring(1); break;
                                    default: descS = descS + '#' + descriptionParts[k]; break;
                                }
                            }
                            else descS += '#';
                        }
                    }
                    modelRecord.Description = descS;
                }

                // Only gross-value and contractor records carry a settlement transaction, which
                // covers the record's full amounts and uses the document maturity date. The
                // document type's marker is used only when the issue sets SetTransactionMarker.
                if (record.Kind == SettingKind.GrossValue || record.Kind == SettingKind.Contractor)
                {
                    modelRecord.Transactions = new List<DocumentTransactionIssue>
                    {
                        new DocumentTransactionIssue
                        {
                            // These are the record's own amounts, so for records merged in
                            // GenerateRecords the transaction covers the merged sum.
                            Value = record.Value,
                            ValuePLN = record.ValuePLN,
                            MaturityDate = documentIssue.MaturityDate,
                            Marker = documentIssue.SetTransactionMarker ? (documentTypeSettings.TransactionMarker ?? null) : null
                        }
                    };
                }

                // One dimension split carries the record's whole PLN value. It is removed again
                // below when no dimension gets filled, so a record without dimensions sends an
                // empty split list rather than an empty split.
                modelRecord.DimensionSplits = new List<DocumentRecordDimensionSplitIssue>
                {
                    new DocumentRecordDimensionSplitIssue { SplitValue = record.ValuePLN, Dimensions = new List<DocumentRecordDimensionIssue>() },
                };
                // The slot number becomes each dimension's Index, and blank slots are skipped.
                tryAddDimension(record.Dimension01, 1);
                tryAddDimension(record.Dimension02, 2);
                tryAddDimension(record.Dimension03, 3);
                tryAddDimension(record.Dimension04, 4);
                tryAddDimension(record.Dimension05, 5);
                tryAddDimension(record.Dimension06, 6);
                tryAddDimension(record.Dimension07, 7);
                tryAddDimension(record.Dimension08, 8);
                tryAddDimension(record.Dimension09, 9);
                tryAddDimension(record.Dimension10, 10);

                if (modelRecord.DimensionSplits[0].Dimensions.Count == 0)
                    modelRecord.DimensionSplits.Clear();

                modelDocument.Records.Add(modelRecord);
            }

            return modelDocument;
        }

        /// <summary>
        /// Builds VAT register entries for each group of positions sharing a VAT rate and position
        /// type. Each group is copied into every register the document type configures for that
        /// position type, with PLN sums scaled by the register's multiplier and rounded to two
        /// decimals. Groups with no matching register are dropped, and register periods follow the
        /// document type's VAT period setting.
        /// </summary>
        private List<DocumentVatRegisterIssue> MapVatRegisters(BusinessDocumentIssue documentIssue)
        {
            var result = new List<DocumentVatRegisterIssue>();

            //Vat Rates + PositionType
            foreach (var vatRegistry in documentIssue.Positions
                .GroupBy(x => new { x.VatRate, PositionType = x.PositionType }))
            {
                // Registers are filtered by position type only, so positions that differ only by
                // VAT rate reach the same registers as separate entries.
                var registries = documentTypeSettings.VatRegistries.Where(x => x.PositionType == vatRegistry.Key.PositionType).ToList();
                if (registries == null || registries.Count == 0)
                    continue;

                //Może być kilka rejestrów vat z tym samym PositionType np. zakup odliczany i odliczony
                var vatRegistyList = new List<DocumentVatRegisterIssue>();
                foreach (var registry in registries)
                {
                    var vatRegister = new DocumentVatRegisterIssue();
                    vatRegister.DefinitionId = registry.VatRegistryId;
                    //Mnożymy i zaokrąglamy wynik mnożenia
                    vatRegister.NetValuePLN = Math.Round(vatRegistry.Sum(x => x.NetValuePLN) * registry.Multiplier, 2);
                    vatRegister.VatValuePLN = Math.Round(vatRegistry.Sum(x => x.VatValuePLN) * registry.Multiplier, 2);
                    vatRegister.GrossValuePLN = Math.Round(vatRegistry.Sum(x => x.GrossValuePLN) * registry.Multiplier, 2);
                    vatRegister.VatRate = vatRegistry.Key.VatRate;
                    // Product group flags of all positions in the group are combined with bitwise
                    // OR. Positions without flags are skipped, and the register keeps null when no
                    // position has any.
                    foreach (var position in vatRegistry)
                        if (position.JPK_V7ProductGroups.HasValue)
                            if (vatRegister.JPK_V7ProductGroups.HasValue)
                                vatRegister.JPK_V7ProductGroups = vatRegister.JPK_V7ProductGroups | position.JPK_V7ProductGroups;
                            else vatRegister.JPK_V7ProductGroups = position.JPK_V7ProductGroups;

                    // A period setting outside these four leaves Period unset.
                    if (documentTypeSettings.VatRegistryPeriodType == SettingPeriodType.IssueDate)
                        vatRegister.Period = documentIssue.IssueDate;
                    else if (documentTypeSettings.VatRegistryPeriodType == SettingPeriodType.DocumentDate)
                        vatRegister.Period = documentIssue.DocumentDate;
                    else if (documentTypeSettings.VatRegistryPeriodType == SettingPeriodType.OperationDate)
                        vatRegister.Period = documentIssue.OperationDate;
                    else if (documentTypeSettings.VatRegistryPeriodType == SettingPeriodType.ReceiptDate)
                        vatRegister.Period = documentIssue.ReceiptDate;

                    vatRegistyList.Add(vatRegister);
                }

                //!!!dostosowanie wartości do pozycji ewidencji - po zaokrągleniu rozkładamy różnice na obecny rejestr
                var lastVatRegistry = vatRegistyList.LastOrDefault();
                // The last register of the group absorbs the difference between the group's
                // unscaled totals and the sum over all its registers, so afterwards the group's
                // registers add up to the group totals. Example: net 100.01 with two registers at
                // multiplier 0.5 gives 50.00 and 50.00 after rounding, and the difference of 0.01
                // makes the last one 50.01. lastVatRegistry is not null here, because groups
                // without registers were skipped above.
                lastVatRegistry.NetValuePLN = lastVatRegistry.NetValuePLN + (vatRegistry.Sum(x => x.NetValuePLN) - vatRegistyList.Sum(x => x.NetValuePLN.Value));
                lastVatRegistry.VatValuePLN = lastVatRegistry.VatValuePLN + (vatRegistry.Sum(x => x.VatValuePLN) - vatRegistyList.Sum(x => x.VatValuePLN.Value));
                lastVatRegistry.GrossValuePLN = lastVatRegistry.GrossValuePLN + (vatRegistry.Sum(x => x.GrossValuePLN) - vatRegistyList.Sum(x => x.GrossValuePLN.Value));

                // Groups are appended in grouping order, and within a group the registers keep the
                // document type's register order.
                result.AddRange(vatRegistyList);
            }

            return result;
        }

        /// <summary>
        /// Correction references are produced only for corrective and incorrect corrective
        /// documents. For any other character, or when Corrections is null, the list is empty, and
        /// each correction contributes only its number and date.
        /// </summary>
        private List<DocumentRelationIssue> MapCorrections(BusinessDocumentIssue documentIssue)
        {
            var result = new List<DocumentRelationIssue>();
            if (documentIssue.Corrections != null)
            {
                if (character == enumFKDocumentCharacter.CorrectiveDocument ||         //FVK,KE
                     character == enumFKDocumentCharacter.IncorrectCorrectiveDocument   //FVK-,KE-
                   )
                {
                    //Modelka innego dokumentu
                    foreach (var correction in documentIssue.Corrections)
                    {
                        DocumentRelationIssue relation = new DocumentRelationIssue();
                        relation.DocumentNumber = correction.DocumentNumber;
                        relation.DocumentDate = correction.DocumentDate;
                        result.Add(relation);
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Builds intermediate records from the accounting scheme in two passes. The first pass
        /// pairs every scheme position number with every document position and collects the debit
        /// and credit records the scheme defines. The second pass, GenerateRecords, merges those
        /// records per scheme position into grouped, renumbered postings.
        /// </summary>
        private List<RecordModel> MapRecords(BusinessDocumentIssue documentIssue)
        {
            //Obracamy zapisami po całej ewidencji i zbieramy zapisy z najstarszej pozycji
            List<PositionWithRecord> positions = new List<PositionWithRecord>();
            // Enumerable.Max throws when the scheme has no positions. Position numbers are walked
            // from 1 up to the highest one, so gaps in the numbering yield nothing.
            for (var positionIndex = 1; positionIndex <= accountingSchemeSettings.Positions.Max(x => x.Position); positionIndex++)
            {
                // The split side depends only on the scheme position and the document character. A
                // side with more than one setting at this position is split, with debit checked
                // first. When each side has at most one setting, receipt VAT-registry documents
                // and incorrect corrective documents split on credit and all others split on
                // debit.
                foreach (BusinessDocumentPositionIssue position in documentIssue.Positions)
                {
                    //Zapis w ewidencji może być różny w zależności od kierunku operacji
                    //Ustalenie strony, na której ewidencja ma być finalnie rozbita, uzależnione od kierunku operacji, transakcja rozliczeniowa o strukturze rozbitej na obie strony powoduje zmianę kierunku operacji
                    var splitSide = accountingSchemeSettings.Positions.Where(x => x.Position == positionIndex).Count(x => x.Side == SettingSide.Debit) > 1
                        ? SettingSide.Debit
                        : accountingSchemeSettings.Positions.Where(x => x.Position == positionIndex).Count(x => x.Side == SettingSide.Credit) > 1
                        ? SettingSide.Credit
                        : character == enumFKDocumentCharacter.VatRegistryReceiptDocument
                            || character == enumFKDocumentCharacter.IncorrectCorrectiveDocument
                        ? SettingSide.Credit
                        : SettingSide.Debit;

                    // One holder is created per scheme position and document position, and it is
                    // kept only if it ends up with records on both sides.
                    var positionWithRecord = new PositionWithRecord { RecordsCredit = new List<RecordModel>(), RecordsDebit = new List<RecordModel>(), Position = positionIndex };

                    //Dla wszystkich rodzajów zapisów definiujących zawartość pozycji
                    foreach (var setting in accountingSchemeSettings.Positions.Where(x => x.Position == positionIndex))
                    {
                        // Only Contractor, GrossValue and VatValue settings pick up amounts, and
                        // only when the setting's position type matches the position's; a null
                        // position type counts as the enum default. Contractor settings take the
                        // net amounts. Any other setting leaves both values at 0 and therefore
                        // adds no record.
                        decimal plnValue = 0;
                        decimal value = 0;
                        if (setting.Kind == SettingKind.Contractor)
                        {
                            if (setting.PositionType == position.PositionType.GetValueOrDefault())
                            {
                                value = position.NetValue;
                                plnValue = position.NetValuePLN;
                            }
                        }
                        else if (setting.Kind == SettingKind.GrossValue)
                        {
                            if (setting.PositionType == position.PositionType.GetValueOrDefault())
                            {
                                value = position.GrossValue;
                                plnValue = position.GrossValuePLN;
                            }
                        }
                        else if (setting.Kind == SettingKind.VatValue)
                        {
                            if (setting.PositionType == position.PositionType.GetValueOrDefault())
                            {
                                value = position.VatValue;
                                plnValue = position.VatValuePLN;
                            }
                            if (plnValue == 0) // jeżeli podatek jest 0 to nie tworzymy pozycji pozornych
                                continue;
                        }
                        //Zero nie - nie generujemy zerowego zapisu
                        if (plnValue != 0)
                        {
                            // The account template is expanded separately for each document
                            // position, so #T, #RT, #RC and #A tokens can differ between
                            // positions. A resolution failure throws and aborts the whole mapping.
                            var account = ReplaceAccountHashes(setting.AccountNumber, documentIssue, position);

                            // The description template is kept unexpanded; Map expands it later
                            // using the PositionProduct and PositionDescription copied here.
                            // Dimension templates, by contrast, are resolved now against this
                            // position.
                            var record = new RecordModel
                            {
                                Position = setting.Position,
                                Side = setting.Side,
                                Kind = setting.Kind,
                                ParallelWriteMode = setting.ParallelWriteMode,
                                PositionType = setting.PositionType,
                                Description = setting.Description,
                                Dimension01 = ReplaceDimensionHashes(setting.Dimension01, position, 1),
                                Dimension02 = ReplaceDimensionHashes(setting.Dimension02, position, 2),
                                Dimension03 = ReplaceDimensionHashes(setting.Dimension03, position, 3),
                                Dimension04 = ReplaceDimensionHashes(setting.Dimension04, position, 4),
                                Dimension05 = ReplaceDimensionHashes(setting.Dimension05, position, 5),
                                Dimension06 = ReplaceDimensionHashes(setting.Dimension06, position, 6),
                                Dimension07 = ReplaceDimensionHashes(setting.Dimension07, position, 7),
                                Dimension08 = ReplaceDimensionHashes(setting.Dimension08, position, 8),
                                Dimension09 = ReplaceDimensionHashes(setting.Dimension09, position, 9),
                                Dimension10 = ReplaceDimensionHashes(setting.Dimension10, position, 10),
                                SplitSide = splitSide,
                                Value = value,
                                ValuePLN = plnValue,
                                Account = account,
                                PositionProduct = position.Product,
                                PositionDescription = position.Description
                            };

                            if (setting.Side == SettingSide.Credit)
                            {
                                positionWithRecord.RecordsCredit.Add(record);
                            }
                            else
                            {
                                positionWithRecord.RecordsDebit.Add(record);
                            }

                        }
                    }
                    // A holder with only one side filled is dropped entirely, so that document
                    // position contributes nothing at this scheme position.
                    if (positionWithRecord.RecordsDebit.Count > 0 && positionWithRecord.RecordsCredit.Count > 0)
                        positions.Add(positionWithRecord);
                }
            }

            var positionsResult = new List<RecordModel>();

            //Tworzymy zapisy z kolejnością uwzględniającą elementy rozbijane na strony
            int counter = 1;
            // counter is shared across all scheme positions, so output positions are numbered
            // consecutively from 1 over the whole document, one number per group built in
            // GenerateRecords.
            for (var nr = 1; nr <= accountingSchemeSettings.Positions.Max(x => x.Position); nr++)
            {
                var scheme = positions.FirstOrDefault(x => x.Position == nr);
                if (scheme != null)
                {
                    // Split side and parallel mode come from the first debit record of the first
                    // holder at this number. All holders at one number share the split side,
                    // because it depends only on the position number and the character.
                    var splitSide = scheme.RecordsDebit.First().SplitSide.Value;
                    var parallelWriteMode = scheme.RecordsDebit.First().ParallelWriteMode;
                    positionsResult.AddRange(GenerateRecords(splitSide, nr, parallelWriteMode));
                }
            }

            return positionsResult;

            // Works on the collected holders of one scheme position. Holders are grouped by the
            // account and dimensions of their first record on the non-split side, and each group
            // becomes one summed record on that side. It is followed by the split-side records of
            // the same holders, grouped by account, dimensions and kind and summed. All of these
            // get the current counter as position.
            IEnumerable<RecordModel> GenerateRecords(SettingSide splitSide, int positionIndex, ParallelWriteMode parallelWriteMode)
            {
                var list = new List<RecordModel>();

                bool debitOperation = splitSide == SettingSide.Debit; //true - debit
                //Jeżeli dzielimy na credit to przygotuj debit jako bazę

                //Przenosimy zapisy przeciwnej strony na naszą stronę, rozbijamy je na laski nowymi zapisami i łączymy ze sobą
                var groupsWithSide =
                    from x in positions.Where(x => x.Position == positionIndex)
                    let first = debitOperation ? x.RecordsCredit.First() : x.RecordsDebit.First()
                    group x by new
                    {
                        // Example with debit as the split side: positions A (gross 123, net 100,
                        // VAT 23) and B (gross 246, net 200, VAT 46) whose credit records both use
                        // account 201 form one group. It emits credit 201 for 369, then one debit
                        // record per distinct account and kind, such as 300 for net and 69 for
                        // VAT, all under one position number.
                        first.Account,
                        first.Dimension01,
                        first.Dimension02,
                        first.Dimension03,
                        first.Dimension04,
                        first.Dimension05,
                        first.Dimension06,
                        first.Dimension07,
                        first.Dimension08,
                        first.Dimension09,
                        first.Dimension10,
                    } into g
                    select new
                    {
                        // Only each holder's first non-split-side record decides its group, but
                        // Value and ValuePLN sum all non-split-side records of the group's
                        // holders. Product and description texts join distinct non-empty values
                        // with '/'. Kind and Description come from the first scheme setting on the
                        // non-split side at this position.
                        g.Key.Account,
                        g.Key.Dimension01,
                        g.Key.Dimension02,
                        g.Key.Dimension03,
                        g.Key.Dimension04,
                        g.Key.Dimension05,
                        g.Key.Dimension06,
                        g.Key.Dimension07,
                        g.Key.Dimension08,
                        g.Key.Dimension09,
                        g.Key.Dimension10,
                        Side = debitOperation ? SettingSide.Credit : SettingSide.Debit,
                        Value = g.SelectMany(x => debitOperation ? x.RecordsCredit : x.RecordsDebit).Sum(x => x.Value),
                        ValuePLN = g.SelectMany(x => debitOperation ? x.RecordsCredit : x.RecordsDebit).Sum(x => x.ValuePLN),
                        Records = g.SelectMany(x => debitOperation ? x.RecordsDebit : x.RecordsCredit),
                        PositionProduct = string.Join("/", g.SelectMany(x => debitOperation ? x.RecordsCredit : x.RecordsDebit).Select(y => y.PositionProduct).Where(y => !string.IsNullOrEmpty(y)).Distinct()),
                        PositionDescription = string.Join("/", g.SelectMany(x => debitOperation ? x.RecordsCredit : x.RecordsDebit).Select(y => y.PositionDescription).Where(y => !string.IsNullOrEmpty(y)).Distinct()),
                        Kind = accountingSchemeSettings.Positions.FirstOrDefault(y => y.Position == positionIndex && y.Side == (debitOperation ? SettingSide.Credit : SettingSide.Debit)).Kind,
                        Description = accountingSchemeSettings.Positions.FirstOrDefault(y => y.Position == positionIndex && y.Side == (debitOperation ? SettingSide.Credit : SettingSide.Debit))?.Description
                    };

                // The non-split-side record is added before its split-side records, but Map later
                // reorders records within a position by side and kind.
                foreach (var debitGroup in groupsWithSide)
                {
                    list.Add(new RecordModel
                    {
                        Account = debitGroup.Account,
                        Dimension01 = debitGroup.Dimension01,
                        Dimension02 = debitGroup.Dimension02,
                        Dimension03 = debitGroup.Dimension03,
                        Dimension04 = debitGroup.Dimension04,
                        Dimension05 = debitGroup.Dimension05,
                        Dimension06 = debitGroup.Dimension06,
                        Dimension07 = debitGroup.Dimension07,
                        Dimension08 = debitGroup.Dimension08,
                        Dimension09 = debitGroup.Dimension09,
                        Dimension10 = debitGroup.Dimension10,
                        Side = debitGroup.Side,
                        Kind = debitGroup.Kind,
                        PositionProduct = debitGroup.PositionProduct,
                        PositionDescription = debitGroup.PositionDescription,
                        Description = debitGroup.Description,
                        Value = debitGroup.Value,
                        ValuePLN = debitGroup.ValuePLN,
                        Position = counter,
                        ParallelWriteMode = parallelWriteMode
                    });

                    // Split-side records are merged only when account, all ten dimensions and kind
                    // match, so different kinds on one account stay separate. Each merged record
                    // takes its description from the first scheme setting with the same kind and
                    // side at this position.
                    var oppositeGroupsWithSide =
                        from x in debitGroup.Records
                        group x by new
                        {
                            x.Account,
                            x.Dimension01,
                            x.Dimension02,
                            x.Dimension03,
                            x.Dimension04,
                            x.Dimension05,
                            x.Dimension06,
                            x.Dimension07,
                            x.Dimension08,
                            x.Dimension09,
                            x.Dimension10,

                            x.Kind
                        } into g
                        select new
                        {
                            g.Key.Account,
                            g.Key.Dimension01,
                            g.Key.Dimension02,
                            g.Key.Dimension03,
                            g.Key.Dimension04,
                            g.Key.Dimension05,
                            g.Key.Dimension06,
                            g.Key.Dimension07,
                            g.Key.Dimension08,
                            g.Key.Dimension09,
                            g.Key.Dimension10,
                            g.Key.Kind,
                            Position = counter,
                            Side = debitOperation ? SettingSide.Debit : SettingSide.Credit,
                            PositionProduct = string.Join("/", g.Select(y => y.PositionProduct).Where(y => !string.IsNullOrEmpty(y)).Distinct()),
                            PositionDescription = string.Join("/", g.Select(y => y.PositionDescription).Where(y => !string.IsNullOrEmpty(y)).Distinct()),
                            Description = accountingSchemeSettings.Positions.FirstOrDefault(y => y.Kind == g.Key.Kind && y.Position == positionIndex && y.Side == (debitOperation ? SettingSide.Debit : SettingSide.Credit))?.Description,
                            Value = g.Sum(y => y.Value),
                            ValuePLN = g.Sum(y => y.ValuePLN)
                        };
                    foreach (var recipientGroup in oppositeGroupsWithSide)
                    {
                        list.Add(new RecordModel
                        {
                            Account = recipientGroup.Account,
                            Dimension01 = recipientGroup.Dimension01,
                            Dimension02 = recipientGroup.Dimension02,
                            Dimension03 = recipientGroup.Dimension03,
                            Dimension04 = recipientGroup.Dimension04,
                            Dimension05 = recipientGroup.Dimension05,
                            Dimension06 = recipientGroup.Dimension06,
                            Dimension07 = recipientGroup.Dimension07,
                            Dimension08 = recipientGroup.Dimension08,
                            Dimension09 = recipientGroup.Dimension09,
                            Dimension10 = recipientGroup.Dimension10,
                            Kind = recipientGroup.Kind,
                            Position = counter,
                            Side = recipientGroup.Side,
                            PositionProduct = recipientGroup.PositionProduct,
                            PositionDescription = recipientGroup.PositionDescription,
                            Description = recipientGroup.Description,
                            Value = recipientGroup.Value,
                            ValuePLN = recipientGroup.ValuePLN,
                            ParallelWriteMode = parallelWriteMode
                        });
                    }
                    // Advancing once per group gives every non-split-side group, together with its
                    // split-side records, its own position number.
                    counter++;
                }
                return list;
            }
        }

        /// <summary>
        /// Expands hash tokens in an account template. #RK, #D, #T, #RT and #RC are looked up
        /// through TryGetPosition from the issue or position fields, and #K becomes the contractor
        /// position passed to Map. Then #A01 to #A20 are filled from the position's additional
        /// fields. Any '#' still left triggers recursive expansion, so resolved values may contain
        /// further tokens.
        /// </summary>
        private string ReplaceAccountHashes(string account, BusinessDocumentIssue issue, BusinessDocumentPositionIssue issuePosition)
        {
            string result = account;

            //RK: rodzaj kontrahenta w konfiguratorze musi istnieć – bezwzględnie
            if (result.Contains("#RK"))
                result = result.Replace("#RK", TryGetPosition("#RK", issue.ContractorType, DictionaryType.ContractorsKind, x => new ContractorTypePositionNotFoundException(x)));

            //D: dział w konfiguratorze musi istnieć – bezwzględnie
            if (result.Contains("#D"))
                result = result.Replace("#D", TryGetPosition("#D", issue.Department, DictionaryType.Departments, x => new DepartmentNotFoundException(x)));

            //K: kontrahent (w konfiguratorze musi istnieć)
            if (result.Contains("#K"))
                result = result.Replace("#K", contractorPosition.ToString());

            //T: towar w konfiguratorze musi istnieć – bezwzględnie      
            if (result.Contains("#T"))
                result = result.Replace("#T", TryGetPosition("#T", issuePosition.Product, DictionaryType.Products, x => new ProductPositionNotFoundException(x)));

            //RT: rodzaj towaru w konfiguratorze musi istnieć – bezwzględnie
            if (result.Contains("#RT"))
                result = result.Replace("#RT", TryGetPosition("#RT", issuePosition.ProductType, DictionaryType.ProductKind, x => new ProductTypePositionNotFoundException(x)));

            //RC: rodzaj kosztu w konfiguratorze musi istnieć-bezwzględnie
            if (result.Contains("#RC"))
                result = result.Replace("#RC", TryGetPosition("#RC", issuePosition.CostType, DictionaryType.ProductCostType, x => new CostTypePositionNotFoundException(x)));

            //Dodatkowe słowniki
            void checkHashAndReplace()
            {
                //Jeśli pozostały hashe to jeszcze jedno niewielkie rozwinięcie
                while (result.Contains("#"))
                {
                    // More than six dash-separated parts is more than the synthetic account plus
                    // the five analytic levels that Map can store.
                    if (result.Split('-').Length > 6)
                        throw new RecordAnalyticsExceededException($"Rozwinięcie konta {result} przekracza maksymalny poziom analityki [5].");
                    // If this call changed nothing, the remaining '#' is not a known token and
                    // recursion would never end. Example: "201-#A01" where #A01 resolves to "3-#T"
                    // becomes "201-3-#T", which differs from the input, so the recursive call
                    // resolves #T.
                    if (result == account)
                        throw new RecordAnalyticsExceededException($"Rozwinięcie konta {result} zawiera nieznany hash.");
                    result = ReplaceAccountHashes(result, issue, issuePosition);
                }
            }

            // Codes are zero-padded to two digits, #A01 to #A20, and each selects the matching
            // AccountNN field of the position. After a code is replaced, checkHashAndReplace
            // expands any remaining tokens recursively, so later codes may already be resolved
            // when the loop reaches them.
            for (int i = 1; i <= 20; i++)
            {
                string dictionaryCode = "#A" + i.ToString().PadLeft(2, '0');
                if (result.Contains(dictionaryCode))
                {
                    //Jeżeli użyto hasza i on istnieje w pozycji transmisyjnej:
                    var dictionaryValue = AdditionalDictionaryProperty(dictionaryCode, issuePosition);

                    //Jeśli słownik jest omapowany to wyciągamy pozycję z mapowania (z tych słowników można mieć zhaszowane wpisy
                    //Warunki słownika tylko do odczytu
                    if (AdditionalDictionaryElementsConfig.Any(e => e.Code == dictionaryCode && e.DictionaryWorkMode == DictionaryWorkMode.Mapped))
                    {
                        // Mapped dictionaries translate the position's value into an account
                        // segment through the adapter and the cache. Central and Global
                        // dictionaries insert the value itself, and a code without such
                        // configuration throws.
                        var aDictionaryType = AdditionalDictionaryType(dictionaryCode);
                        result = result.Replace(dictionaryCode, TryGetPosition(dictionaryCode, dictionaryValue, aDictionaryType, x => new AdditionalAccountPositionNotFoundException(dictionaryCode, x)));
                    }
                    //Warunki dla słowników: glob + cen; bezposrednie odwolanie bez zhaszowania
                    else if (AdditionalDictionaryElementsConfig.Any(e => e.Code == dictionaryCode && (e.DictionaryWorkMode == DictionaryWorkMode.Central || e.DictionaryWorkMode == DictionaryWorkMode.Global)))
                    {
                        // A null value removes the code from the account, since String.Replace
                        // with a null replacement deletes matches.
                        result = result.Replace(dictionaryCode, dictionaryValue);
                    }
                    //Wymagany słownik na definiowanym koncie analitycznym nie został zdefiniowany lub jego wartość jest pusta
                    else
                    {
                        throw new AdditionalAccountPositionNotFoundException(dictionaryCode, dictionaryValue);
                    }
                    checkHashAndReplace();
                }
            }

            // Runs once more, so that tokens left by the fixed replacements are expanded or
            // rejected even when no #A code is present.
            checkHashAndReplace();
            return result;
        }

        /// <summary>
        /// Resolves one account segment, checking the instance cache first. Only non-blank adapter
        /// results are cached; a blank result throws the exception built by the factory from the
        /// source value, so a failed lookup is retried on the next call. Two positions with the
        /// same product therefore resolve #T with a single adapter call.
        /// </summary>
        private string TryGetPosition(string dictCode, string dictValue, DictionaryType dictType, Func<string, Exception> exception)
        {
            if (!accounts.TryGetValue((dictCode, dictValue), out var dictPosition))
            {
                dictPosition = fkSettingsDataAdapter.Value.GetPosition(dictValue, dictType);
                if (string.IsNullOrWhiteSpace(dictPosition))
                    throw exception(dictValue);
                accounts[(dictCode, dictValue)] = dictPosition;
            }
            return dictPosition;
        }

        /// <summary>
        /// Turns the dimension template of one slot into a dimension value. A blank template means
        /// no dimension and returns null, and any other template must be one of #A01 to #A20, or
        /// AdditionalDictionaryProperty throws NotSupportedException. Mapped dictionaries go
        /// through the adapter and the cache, Declared and Global ones use the position's value
        /// directly, and any other mode leaves an empty string.
        /// </summary>
        private string ReplaceDimensionHashes(string dictionaryCode, BusinessDocumentPositionIssue issuePosition, int dimensionIndex)
        {
            if (string.IsNullOrWhiteSpace(dictionaryCode))
                return null;

            // A filled template with no value on the position throws instead of producing an empty
            // dimension.
            var dictionaryValue = AdditionalDictionaryProperty(dictionaryCode, issuePosition);
            if (string.IsNullOrWhiteSpace(dictionaryValue))
                throw new MissingAdditionalDictionaryForDimensionException(dictionaryCode, dimensionIndex);

            string result = string.Empty;
            if (AdditionalDictionaryElementsConfig.Any(e => e.Code == dictionaryCode && e.DictionaryWorkMode == DictionaryWorkMode.Mapped))
            {
                var aDictionaryType = AdditionalDictionaryType(dictionaryCode);
                result = TryGetDimension(dictionaryCode, dictionaryValue, aDictionaryType, x => new AdditionalDimensionNotFoundException(dictionaryCode, x));
            }
            else if (AdditionalDictionaryElementsConfig.Any(e => e.Code == dictionaryCode && (e.DictionaryWorkMode == DictionaryWorkMode.Declared || e.DictionaryWorkMode == DictionaryWorkMode.Global)))
            {
                result = dictionaryValue;
            }

            // This existence check runs for every non-blank template, including the empty result
            // from an unconfigured dictionary, and a failure reports both the value and the index.
            if (!fkSettingsDataAdapter.Value.CheckIsDimensionExist(result, dimensionIndex))
                throw new AdditionalDimensionWithIndexNotFoundException(result, dimensionIndex);

            return result;
        }

        /// <summary>
        /// Mirrors TryGetPosition for dimensions, using the separate dimensions cache and the
        /// adapter's GetDimension.
        /// </summary>
        private string TryGetDimension(string dictCode, string dictValue, DictionaryType dictType, Func<string, Exception> exception)
        {
            if (!dimensions.TryGetValue((dictCode, dictValue), out var dictPosition))
            {
                dictPosition = fkSettingsDataAdapter.Value.GetDimension(dictValue, dictType);
                if (string.IsNullOrWhiteSpace(dictPosition))
                    throw exception(dictValue);
                dimensions[(dictCode, dictValue)] = dictPosition;
            }
            return dictPosition;
        }

        /// <summary>
        /// Maps #A01 to #A20 onto the matching Additional dictionary type; any other code throws
        /// NotSupportedException.
        /// </summary>
        private DictionaryType AdditionalDictionaryType(string dictionaryCode)
        {
            switch (dictionaryCode)
            {
                case "#A01": return DictionaryType.Additional1;
                case "#A02": return DictionaryType.Additional2;
                case "#A03": return DictionaryType.Additional3;
                case "#A04": return DictionaryType.Additional4;
                case "#A05": return DictionaryType.Additional5;
                case "#A06": return DictionaryType.Additional6;
                case "#A07": return DictionaryType.Additional7;
                case "#A08": return DictionaryType.Additional8;
                case "#A09": return DictionaryType.Additional9;
                case "#A10": return DictionaryType.Additional10;
                case "#A11": return DictionaryType.Additional11;
                case "#A12": return DictionaryType.Additional12;
                case "#A13": return DictionaryType.Additional13;
                case "#A14": return DictionaryType.Additional14;
                case "#A15": return DictionaryType.Additional15;
                case "#A16": return DictionaryType.Additional16;
                case "#A17": return DictionaryType.Additional17;
                case "#A18": return DictionaryType.Additional18;
                case "#A19": return DictionaryType.Additional19;
                case "#A20": return DictionaryType.Additional20;
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the position field matching the code, Account01 for #A01 through Account20 for
        /// #A20. The same field feeds both account segments and dimensions.
        /// </summary>
        private string AdditionalDictionaryProperty(string dictionaryCode, BusinessDocumentPositionIssue position)
        {
            switch (dictionaryCode)
            {
                case "#A01": return position.Account01;
                case "#A02": return position.Account02;
                case "#A03": return position.Account03;
                case "#A04": return position.Account04;
                case "#A05": return position.Account05;
                case "#A06": return position.Account06;
                case "#A07": return position.Account07;
                case "#A08": return position.Account08;
                case "#A09": return position.Account09;
                case "#A10": return position.Account10;
                case "#A11": return position.Account11;
                case "#A12": return position.Account12;
                case "#A13": return position.Account13;
                case "#A14": return position.Account14;
                case "#A15": return position.Account15;
                case "#A16": return position.Account16;
                case "#A17": return position.Account17;
                case "#A18": return position.Account18;
                case "#A19": return position.Account19;
                case "#A20": return position.Account20;
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Holds the records generated on each side for one scheme position number and one document
        /// position; only holders with both sides filled survive the first pass of MapRecords.
        /// </summary>
        private class PositionWithRecord
        {
            public int Position { get; set; }
            public List<RecordModel> RecordsCredit { get; set; }
            public List<RecordModel> RecordsDebit { get; set; }
        }

        /// <summary>
        /// Intermediate record shared by both passes of MapRecords and by Map. Position holds the
        /// scheme position in the first pass and the generated posting number afterwards.
        /// </summary>
        private class RecordModel
        {
            public int Position { get; set; }
            public string Account { get; set; }

            public decimal Value { get; set; }
            public decimal ValuePLN { get; set; }
            public string Description { get; set; }
            public SettingSide Side { get; set; }
            /// <summary>
            /// Set only on first-pass records; records built by GenerateRecords leave it null.
            /// </summary>
            public SettingSide? SplitSide { get; set; }
            public SettingKind Kind { get; set; }
            public enumAccountingSchemePositionType PositionType { get; set; }
            public ParallelWriteMode ParallelWriteMode { get; set; }
            public string Dimension01 { get; set; }
            public string Dimension02 { get; set; }
            public string Dimension03 { get; set; }
            public string Dimension04 { get; set; }
            public string Dimension05 { get; set; }
            public string Dimension06 { get; set; }
            public string Dimension07 { get; set; }
            public string Dimension08 { get; set; }
            public string Dimension09 { get; set; }
            public string Dimension10 { get; set; }

            public string PositionProduct { get; set; }
            public string PositionDescription { get; set; }

            public override string ToString()
            {
                // Prints one of two side labels depending on whether the side is debit, then
                // position, kind, account, the PLN value with two decimals and the first three
                // dimensions.
                return $"Strona [{(Side == SettingSide.Debit ? "WN" : "MA")}] Pozycja [{Position}] Rodzaj [{Kind}] Konto [{Account}] Wartość [{ValuePLN:n2}] Wymiar01 [{Dimension01}] Wymiar02 [{Dimension02}] Wymiar03 [{Dimension03}]  ";
            }
        }
    }
}
