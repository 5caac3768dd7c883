/*
 * Turns a business document issue request into a DocumentIssueBusinessModel. It fills in header
 * and content fields, a period date, VAT registers, correction relations, a type code, features,
 * and accounting records built from the accounting scheme in the mapping context. Map stores that
 * context in a field that every helper reads, then fills a fresh model step by step. Records pass
 * through three stages: MapRecords pairs scheme positions with request positions, expands account
 * and dimension hashes through dictionary lookups, and merges the results into grouped records;
 * OrderRecordModels then fixes the order inside each position;
 * ConvertRecordModelsToDocumentRecords builds the final records with split numbers, parsed
 * accounts, descriptions, transactions and dimensions. Lookup results and the additional
 * dictionary configuration are cached in fields for the life of the instance, so one instance
 * shares them across Map calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.Enums.FKConfigurator;
using PrilaDex.WebAPI.Interface.FKF.Common.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Business;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_2;
using PrilaDex.WebAPI.ITGInterchange.Interface.FileManager;
using PrilaDex.WebAPI.Module.FKF.Common.Comparers;
using PrilaDex.WebAPI.Module.FKF.Documents.BusinessModels;
using PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters;
using PrilaDex.WebAPI.Module.FKF.Documents.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_2;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;
using Lorvomex.WebAPI.FK.Configurator.DataTransfer;
using Lorvomex.WebAPI.FK.Configurator.Utils;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services.V2026_2;

/// <summary>
/// Keeps the current mapping context and the lookup caches in instance fields, so one instance
/// serves one mapping at a time.
/// </summary>
public class BusinessDocumentMapper : IBusinessDocumentMapper
{
    /// <summary>
    /// Resolved only when the first lookup needs it; it supplies account positions, dimension
    /// values and the check that a dimension exists at an index.
    /// </summary>
    private readonly Lazy<PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters.FkSettingsDataAdapter> _fkSettingsDataAdapter;
    private readonly Lazy<Repository> _repository;

    /// <summary>
    /// Backing field, null until the property below is first read.
    /// </summary>
    private List<AdditionalDictionaryElement> _additionalDictionaryElementsConfig;
    /// <summary>
    /// Loaded from the repository on first access and reused for every later lookup on this
    /// instance, including lookups in later Map calls.
    /// </summary>
    private List<AdditionalDictionaryElement> AdditionalDictionaryElementsConfig =>
        this._additionalDictionaryElementsConfig ??= _repository.Value.RetrieveAdditionalDictionaryElements();

    /// <summary>
    /// Replaced at the start of each Map call and read by every helper method.
    /// </summary>
    private DocumentBusinessMappingContext _mappingContext;
    /// <summary>
    /// Cache of resolved account positions keyed by (hash code, dictionary value), for example
    /// ("#T", a product code). Only successful lookups are stored, because a blank result throws
    /// before the store. Entries live as long as the instance.
    /// </summary>
    private readonly Dictionary<(string, string), string> _accounts = new Dictionary<(string, string), string>();
    /// <summary>
    /// Uses the same caching scheme as the account cache, for dimension values resolved in
    /// FillAccount mode.
    /// </summary>
    private readonly Dictionary<(string, string), string> _dimensions = new Dictionary<(string, string), string>();

    public BusinessDocumentMapper(
        Lazy<PrilaDex.WebAPI.Module.FKF.Documents.DataAdapters.FkSettingsDataAdapter> fkSettingsDataAdapter,
        Lazy<Repository> repository)
    {
        this._fkSettingsDataAdapter = fkSettingsDataAdapter;
        this._repository = repository;
    }

    /// <summary>
    /// Validates both arguments, then runs the mapping steps in a fixed order on a new model. The
    /// request's DocumentType is copied first, so EnsureTypeCode falls back to the document type's
    /// code only when that value is blank. A lookup failure inside the record mapping propagates as
    /// an exception, so no partly built model is returned.
    /// </summary>
    public DocumentIssueBusinessModel Map(BusinessDocumentIssueV2026_2Request documentIssue, DocumentBusinessMappingContext mappingContext)
    {
        if (documentIssue == null)
            throw new ArgumentNullException(nameof(documentIssue));

        // Assigned before the first step, because every helper reads the context from this field.
        _mappingContext = mappingContext ?? throw new ArgumentNullException(nameof(mappingContext));

        // All collections start empty so later steps can add to them. Transactions stays empty
        // here, because transactions are attached to individual records instead.
        var documentModel = CreateEmptyDocumentIssue();

        MapHeaderAndContent(documentModel, documentIssue);
        MapPeriodDate(documentModel, documentIssue);
        MapVatRegisters(documentModel, documentIssue);
        MapRelations(documentModel, documentIssue);
        EnsureTypeCode(documentModel);
        MapFeatures(documentModel);
        MapRecords(documentModel, documentIssue);

        return documentModel;
    }

    private DocumentIssueBusinessModel CreateEmptyDocumentIssue()
    {
        return new DocumentIssueBusinessModel
        {
            VatRegisters = new List<DocumentVatRegisterIssue>(),
            Records = new List<DocumentRecordIssue>(),
            Relations = new List<DocumentRelationIssue>(),
            Transactions = new List<DocumentTransactionIssue>(),
            Features = new List<int>()
        };
    }

    private void MapHeaderAndContent(DocumentIssueBusinessModel target, BusinessDocumentIssueV2026_2Request source)
    {
        // ContractorPosition and YearId come from the context, not from the request.
        target.ContractorPosition = _mappingContext.ContractorPosition;
        target.BuyerOrSellerContractorPosition = source.BuyerOrSellerContractorPosition;
        target.YearId = _mappingContext.Year.Id;
        target.Marker = source.Marker;
        target.DocumentNumber = source.DocumentNumber;
        target.TypeCode = source.DocumentType;
        // A missing issue date becomes today's local date on the model only. MapPeriodDate and the
        // VAT register period read the request's IssueDate, so they still see null.
        target.IssueDate = source.IssueDate == null ? DateTime.Now.Date : source.IssueDate.Value;
        target.OperationDate = source.OperationDate;
        target.ReceiptDate = source.ReceiptDate;
        target.DocumentDate = source.DocumentDate;
        target.Currency = source.Currency;
        target.CurrencyRate = source.CurrencyRate;
        target.SplitPaymentType = source.SplitPaymentType;
        // A zero attribute value is stored as null rather than as zero.
        target.JPK_V7Attributes = _mappingContext.DocumentType.JPK_V7DocumentAttribute == 0 ? null : _mappingContext.DocumentType.JPK_V7DocumentAttribute;
        // Expands the document type's content template; a null template makes the whole chain
        // yield null. Tokens are replaced in sequence (#D, #O, #K, #N), so text inserted for an
        // earlier token is also scanned for later ones. A null replacement, such as a missing
        // document date, removes the token. Example: "Invoice #N #K" with number "FV/7" and no
        // contractor gives "Invoice FV/7 ".
        target.Content = _mappingContext.DocumentType.Content?.Replace("#D", source.DocumentDate?.ToString("yyyy-MM-dd"))
            .Replace("#O", source.Description)
            .Replace("#K", source.Contractor ?? string.Empty)
            .Replace("#N", source.DocumentNumber);
        target.NumberKSeF = source.NumberKSeF;
        target.IssueDateKSeF = source.IssueDateKSeF;
    }

    private void MapPeriodDate(DocumentIssueBusinessModel target, BusinessDocumentIssueV2026_2Request source)
    {
        // The document type decides which request date becomes the period, and the value is copied
        // even when it is null. Any other period type leaves PeriodDate unset. Example:
        // ReceiptDate copies source.ReceiptDate.
        if (_mappingContext.DocumentType.DocumentPeriodType == SettingPeriodType.IssueDate)
            target.PeriodDate = source.IssueDate;
        else if (_mappingContext.DocumentType.DocumentPeriodType == SettingPeriodType.DocumentDate)
            target.PeriodDate = source.DocumentDate;
        else if (_mappingContext.DocumentType.DocumentPeriodType == SettingPeriodType.OperationDate)
            target.PeriodDate = source.OperationDate;
        else if (_mappingContext.DocumentType.DocumentPeriodType == SettingPeriodType.ReceiptDate)
            target.PeriodDate = source.ReceiptDate;
    }

    private void MapVatRegisters(DocumentIssueBusinessModel target, BusinessDocumentIssueV2026_2Request source)
    {
        // Appends the registers computed by the helper overload of the same name further down.
        target.VatRegisters.AddRange(MapVatRegisters(source));
    }

    private void MapRelations(DocumentIssueBusinessModel target, BusinessDocumentIssueV2026_2Request source)
    {
        // Relations come only from corrections, which MapCorrections filters by document
        // character.
        target.Relations.AddRange(MapCorrections(source));
    }

    private void EnsureTypeCode(DocumentIssueBusinessModel target)
    {
        // A whitespace-only value counts as missing, so a request type code of " " is replaced as
        // well.
        if (string.IsNullOrWhiteSpace(target.TypeCode))
        {
            target.TypeCode = _mappingContext.DocumentType.Code;
        }
    }

    private void MapFeatures(DocumentIssueBusinessModel target)
    {
        // No feature is added when the context carries no verification feature id.
        if (_mappingContext.VerificationFeatureId.HasValue)
        {
            target.Features.Add(_mappingContext.VerificationFeatureId.Value);
        }
    }

    private void MapRecords(DocumentIssueBusinessModel target, BusinessDocumentIssueV2026_2Request source)
    {
        // Correct the order of records in the document to reflect the debit and credit structure as defined in the accounting scheme.
        var preparedRecords = OrderRecordModels(MapRecords(source));
        // Records are added to the target in the order produced above. Their No values are the
        // renumbered output positions, not the scheme positions.
        ConvertRecordModelsToDocumentRecords(target, source, preparedRecords);
    }

    /// <summary>
    /// Orders the record models to ensure that debit and credit records are arranged correctly within each position.
    /// </summary>
    /// <param name="preparedRecords">Source collection of prepared record models</param>
    /// <returns>Correctly ordered collection of record models</returns>
    /// <remarks>
    /// Records within each position are sorted by side (debit/credit) and by kind.
    /// When a position holds more than two records and only one of them is on the credit side,
    /// that credit record is moved to the second place.
    /// </remarks>
    private static List<RecordModel> OrderRecordModels(List<RecordModel> preparedRecords)
    {
        // An empty input returns this empty list, which also avoids calling Max on an empty
        // sequence.
        var records = new List<RecordModel>();

        if (preparedRecords.Count > 0)
        {
            // Walks positions from 1 up to the highest one, re-evaluating Max on each pass.
            // MapRecords numbers its output consecutively from 1, so no position is skipped; a
            // record with a position below 1 would be dropped here.
            for (int position = 1; position <= preparedRecords.Max(x => x.Position); position++)
            {
                // OrderBy and ThenBy are stable sorts, so records with equal side and kind keep
                // their input order. The resulting order of sides and kinds follows the enums'
                // underlying values.
                var posRecords = preparedRecords.Where(x => x.Position == position).OrderBy(x => x.Side).ThenBy(x => x.Kind).ToList();

                // Only positions with three or more records are rearranged; with one or two
                // records the sort alone decides the order.
                if (posRecords.Count > 2)
                {
                    if (posRecords.Count(x => x.Side == SettingSide.Credit) == 1)
                    {
                        // Moves the single credit record to index 1. Example: a sorted list A, B,
                        // C in which only C is on the credit side becomes A, C, B. When two or
                        // more records are on the credit side, the list stays as sorted.
                        var rec = posRecords.FirstOrDefault(x => x.Side == SettingSide.Credit);
                        posRecords.Remove(rec);
                        posRecords.Insert(1, rec);
                    }
                }

                records.AddRange(posRecords);
            }
        }
        
        return records;
    }

    /// <summary>
    /// Converts record models to document record issues and populates the target document.
    /// </summary>
    /// <param name="target">Target document to populate</param>
    /// <param name="source">Source document issue data</param>
    /// <param name="orderedRecords">Ordered record models to convert</param>
    /// <remarks>
    /// Handles the mapping of record models to document record issues,
    /// including account parsing, description field replacement, dimension splits, and transaction handling.
    /// </remarks>
    private void ConvertRecordModelsToDocumentRecords(DocumentIssueBusinessModel target, BusinessDocumentIssueV2026_2Request source, List<RecordModel> orderedRecords)
    {
        // SplitNo counts from 0 within each position and restarts when the position changes.
        // Example: positions 1, 1, 2 produce (No, SplitNo) pairs (1, 0), (1, 1), (2, 0). This
        // relies on the input being grouped by position, as OrderRecordModels returns it.
        var splitNumber = 0;
        var lastPosition = 0;
        foreach (var item in orderedRecords)
        {
            // The account object is created up front because the parsing below sets its levels one
            // by one.
            var modelRecord = new DocumentRecordIssue
            {
                Account = new DocumentRecordAccountIssue(),
            };

            // Writes into DimensionSplits[0] of the captured record, so it may be called only
            // after the single split has been created further down.
            void TryAddDimension(string dimValue, int dimIndex)
            {
                if (!string.IsNullOrWhiteSpace(dimValue))
                {
                    modelRecord.DimensionSplits[0].Dimensions.Add(
                        new DocumentRecordDimensionIssue
                        {
                            Index = dimIndex,
                            Value = dimValue
                        });
                }
            }

            if (lastPosition != item.Position)
            {
                splitNumber = 0;
                lastPosition = item.Position;
            }

            modelRecord.No = lastPosition;
            modelRecord.SplitNo = splitNumber++;
            modelRecord.Side = item.Side;
            modelRecord.Value = item.Value;
            modelRecord.ValuePLN = item.ValuePLN;
            // Only these four modes set ParallelType; any other mode leaves it at the record's
            // default.
            switch (item.ParallelWriteMode)
            {
                case ParallelWriteMode.ValSpecial:
                    modelRecord.ParallelType = enumParallelType.ValSpecial;
                    break;
                case ParallelWriteMode.EuroVATSpecial:
                    modelRecord.ParallelType = enumParallelType.EuroVATSpecial;
                    break;
                case ParallelWriteMode.AmountVATSpecial:
                    modelRecord.ParallelType = enumParallelType.AmountVATSpecial;
                    break;
                case ParallelWriteMode.Debt7:
                    modelRecord.ParallelType = enumParallelType.Debt7;
                    break;
            }

            // Splits the expanded account on '-' into a synthetic level plus up to five analytic
            // levels. Example: "201-2-15" sets Synthetic 201, Analytic1 2 and Analytic2 15, and
            // leaves the other levels unset. A segment that is not an integer is skipped, and
            // segments past the sixth are ignored.
            var account = item.Account.Split('-');
            if (account.Length >= 1 && int.TryParse(account[0], out var synthetic))
            {
                modelRecord.Account.Synthetic = synthetic;
            }

            if (account.Length >= 2 && int.TryParse(account[1], out var analytic1))
            {
                modelRecord.Account.Analytic1 = analytic1;
            }

            if (account.Length >= 3 && int.TryParse(account[2], out var analytic2))
            {
                modelRecord.Account.Analytic2 = analytic2;
            }

            if (account.Length >= 4 && int.TryParse(account[3], out var analytic3))
            {
                modelRecord.Account.Analytic3 = analytic3;
            }

            if (account.Length >= 5 && int.TryParse(account[4], out var analytic4))
            {
                modelRecord.Account.Analytic4 = analytic4;
            }

            if (account.Length >= 6 && int.TryParse(account[5], out var analytic5))
            {
                modelRecord.Account.Analytic5 = analytic5;
            }

            // Expands '#' tokens in the scheme line's description, choosing the value by the first
            // character after each '#'. Example: "Pay #N for #K" splits into "Pay ", "N for " and
            // "K", giving "Pay " + document number + " for " + contractor. An unknown letter keeps
            // the "#" and its text, and an empty part (from "##" or a trailing "#") keeps a bare
            // "#". A null description leaves the record's description unset.
            if (item.Description != null)
            {
                var descParts = item.Description.Split('#');
                var desc = descParts[0];
                if (descParts.Length > 1)
                {
                    for (int p = 1; p < descParts.Length; p++)
                    {
                        if (descParts[p].Length > 0)
                        {
                            switch (descParts[p][0])
                            {
                                case 'O':
                                    desc += source.Description + descParts[p].Substring(1);
                                    break;
                                case 'N':
                                    desc += source.DocumentNumber + descParts[p].Substring(1);
                                    break;
                                case 'K':
                                    desc += source.Contractor + descParts[p].Substring(1);
                                    break;
                                case 'D':
                                    desc += source.DocumentDate?.ToString("yyyy-MM-dd") + descParts[p].Substring(1);
                                    break;
                                case 'T':
                                    // For records merged in MapRecords, PositionProduct and
                                    // PositionDescription hold the distinct non-empty values
                                    // joined with "/", so #T and #P can expand to several values.
                                    desc += item.PositionProduct + descParts[p].Substring(1);
                                    break;
                                case 'P':
                                    desc += item.PositionDescription + descParts[p].Substring(1);
                                    break;
                                default:
                                    desc += "#" + descParts[p];
                                    break;
                            }
                        }
                        else
                        {
                            desc += "#";
                        }
                    }
                }

                modelRecord.Description = desc;
            }

            // Only gross and net records carry a transaction: exactly one, for the record's full
            // value. VAT records and records of other kinds get none. The transaction marker is
            // the document type's marker only when the request sets SetTransactionMarker.
            if (item.Kind == SettingKind.Gross || item.Kind == SettingKind.Net)
            {
                modelRecord.Transactions = new List<DocumentTransactionIssue>
                {
                    new DocumentTransactionIssue
                    {
                        Value = item.Value,
                        ValuePLN = item.ValuePLN,
                        MaturityDate = source.MaturityDate,
                        Marker = !(source.SetTransactionMarker)
                                    ? null
                                    : _mappingContext.DocumentType.TransactionMarker
                    }
                };
            }

            // Every record starts with one split that carries its whole PLN value. Dimensions 1 to
            // 10 are added only when they are not blank.
            modelRecord.DimensionSplits = new List<DocumentRecordDimensionSplitIssue>
                {
                    new DocumentRecordDimensionSplitIssue
                    {
                        SplitValue = item.ValuePLN,
                        Dimensions = new List<DocumentRecordDimensionIssue>()
                    }
                };
            TryAddDimension(item.Dimension01, 1);
            TryAddDimension(item.Dimension02, 2);
            TryAddDimension(item.Dimension03, 3);
            TryAddDimension(item.Dimension04, 4);
            TryAddDimension(item.Dimension05, 5);
            TryAddDimension(item.Dimension06, 6);
            TryAddDimension(item.Dimension07, 7);
            TryAddDimension(item.Dimension08, 8);
            TryAddDimension(item.Dimension09, 9);
            TryAddDimension(item.Dimension10, 10);
            // With no dimensions the split list is emptied rather than set to null, so the record
            // carries no split at all.
            if (modelRecord.DimensionSplits[0].Dimensions.Count == 0)
            {
                modelRecord.DimensionSplits.Clear();
            }

            target.Records.Add(modelRecord);
        }
    }

    /* ### HELPERS ### */

    private List<DocumentVatRegisterIssue> MapVatRegisters(BusinessDocumentIssueV2026_2Request documentIssue)
    {
        // Groups the request positions by VAT rate and position type. Each register definition
        // that the document type has for that position type yields one register per group.
        var preparedVatRegisters = new List<DocumentVatRegisterIssue>();

        // The group key is an anonymous type, so positions with equal VatRate and PositionType
        // fall into one group.
        foreach (var vatRegistry in documentIssue.Positions.GroupBy(x => new { x.VatRate, x.PositionType }))
        {
            // rejestry
            var registry = this._mappingContext.DocumentType.VatRegistries.Where(x => x.PositionType == vatRegistry.Key.PositionType)?.ToList();

            // A group whose position type has no register definition is skipped and produces no
            // register.
            if (registry == null || registry.Count == 0)
            {
                continue;
            }

            // Holds the registers of this group only, so the rounding remainder below is settled
            // group by group.
            var currentVatRegistries = new List<DocumentVatRegisterIssue>();
            foreach (var vatRegistryDefinition in registry)
            {
                // Each definition scales the group totals by its multiplier and rounds them to 2
                // decimals with Math.Round's default, which rounds midpoints to even. Example: a
                // net sum of 100.05 with multiplier 0.5 gives 50.025, which rounds to 50.02.
                var vatReg = new DocumentVatRegisterIssue
                {
                    DefinitionId = vatRegistryDefinition.VatRegistryId,
                    NetValuePLN = Math.Round(vatRegistry.Sum(x => x.NetValuePLN) * vatRegistryDefinition.Multiplier, 2),
                    VatValuePLN = Math.Round(vatRegistry.Sum(x => x.VatValuePLN) * vatRegistryDefinition.Multiplier, 2),
                    GrossValuePLN = Math.Round(vatRegistry.Sum(x => x.GrossValuePLN) * vatRegistryDefinition.Multiplier, 2),
                    VatRate = vatRegistry.Key.VatRate,
                };

                // Combines the JPK_V7 product groups of all positions in the group with a bitwise
                // OR. Positions without a value are ignored, and the register's value stays null
                // if no position has one.
                foreach (var item in vatRegistry.Where(item => item.JPK_V7ProductGroups.HasValue))
                {
                    if (vatReg.JPK_V7ProductGroups != null)
                        vatReg.JPK_V7ProductGroups |= item.JPK_V7ProductGroups;
                    else
                        vatReg.JPK_V7ProductGroups = item.JPK_V7ProductGroups;
                }

                // The register period follows VatRegistryPeriodType in the same way the document
                // period date follows its own setting; other values leave Period unset.
                if (this._mappingContext.DocumentType.VatRegistryPeriodType == SettingPeriodType.IssueDate)
                    vatReg.Period = documentIssue.IssueDate;
                else if (this._mappingContext.DocumentType.VatRegistryPeriodType == SettingPeriodType.DocumentDate)
                    vatReg.Period = documentIssue.DocumentDate;
                else if (this._mappingContext.DocumentType.VatRegistryPeriodType == SettingPeriodType.OperationDate)
                    vatReg.Period = documentIssue.OperationDate;
                else if (this._mappingContext.DocumentType.VatRegistryPeriodType == SettingPeriodType.ReceiptDate)
                    vatReg.Period = documentIssue.ReceiptDate;

                currentVatRegistries.Add(vatReg);
            }

            // Add the rounding remainders to the last element to avoid an excessive difference in the sum
            var last = currentVatRegistries.LastOrDefault();
            // After this adjustment the group's registers sum exactly to the group's unscaled
            // totals. Continuing the rounding example, two definitions with multiplier 0.5 give
            // 50.02 each, a total of 100.04, so the last register takes the 0.01 remainder and
            // becomes 50.03. A last element exists because the group passed the empty check above.
            last.NetValuePLN = last.NetValuePLN + (vatRegistry.Sum(x => x.NetValuePLN) - currentVatRegistries.Sum(x => x.NetValuePLN.Value));
            last.VatValuePLN = last.VatValuePLN + (vatRegistry.Sum(x => x.VatValuePLN) - currentVatRegistries.Sum(x => x.VatValuePLN.Value));
            last.GrossValuePLN = last.GrossValuePLN + (vatRegistry.Sum(x => x.GrossValuePLN) - currentVatRegistries.Sum(x => x.GrossValuePLN.Value));
            preparedVatRegisters.AddRange(currentVatRegistries);
        }

        return preparedVatRegisters;
    }
    /// <summary>
    /// Returns one relation per correction, carrying its number and date, but only for the
    /// MagazineCorrection and FinanceCorrection characters. Any other character, or a null
    /// Corrections list, yields an empty list.
    /// </summary>
    private List<DocumentRelationIssue> MapCorrections(BusinessDocumentIssueV2026_2Request documentIssue)
    {
        var relations = new List<DocumentRelationIssue>();

        if (documentIssue.Corrections != null)
        {
            if ((this._mappingContext.Character == enumFKDocumentCharacter.MagazineCorrection)
                || (this._mappingContext.Character == enumFKDocumentCharacter.FinanceCorrection))
            {
                foreach (var item in documentIssue.Corrections)
                {
                    relations.Add(new DocumentRelationIssue { DocumentNumber = item.DocumentNumber, DocumentDate = item.DocumentDate });
                }
            }
        }

        return relations;
    }

    /// <summary>
    /// Pairs one scheme position with one request position and holds the debit and credit records
    /// that pair produced. MapRecords keeps a pair only when both lists are non-empty.
    /// </summary>
    private class PositionWithRecord
    {
        public int Position { get; set; }

        public List<RecordModel> RecordsCredit { get; set; }

        public List<RecordModel> RecordsDebit { get; set; }
    }
    
    /// <summary>
    /// Intermediate record used for scheme expansion, grouping, ordering and conversion. Position
    /// first holds the scheme position and, after grouping, the renumbered output position.
    /// </summary>
    private class RecordModel
    {
        public int Position { get; set; }
        public string Account { get; set; }
        public decimal Value { get; set; }
        public decimal ValuePLN { get; set; }
        public string Description { get; set; }
        public SettingSide Side { get; set; }
        // Side after split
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

        /// <summary>
        /// Diagnostic text with Polish labels: a debit side shows as "WN" and every other side as
        /// "MA". Only the first three dimensions are included.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "Strona [{0}] Pozycja [{1}] Rodzaj [{2}] Konto [{3}] Wartość [{4:n2}] Wymiar01 [{5}] Wymiar02 [{6}] Wymiar03 [{7}]  ",
                Side == SettingSide.Debit ? "WN" : "MA",
                Position,
                Kind,
                Account,
                ValuePLN,
                Dimension01,
                Dimension02,
                Dimension03);
        }

    }
    
    // Rozświetlenie konta syntetycznego na payload do zapisu dekretu
    private List<RecordModel> MapRecords(BusinessDocumentIssueV2026_2Request documentIssue)
    {
        // Result of the first stage: one entry per (scheme position, request position) pair that
        // produced both debit and credit records.
        var positionsWritedToRecord = new List<PositionWithRecord>();
        
        // Najpierw tylko zebranie wszystkich potrzebnych wartości, bez zapisu dekretów
        for (int position = 1; position <= _mappingContext.AccountingScheme.Positions.Max(x => x.Position); position++)
        {
            // Every request position is tried against every scheme position. A pair yields records
            // only where a scheme line's position type matches the request position's type.
            foreach (var posInIssue in documentIssue.Positions)
            {
                    PositionWithRecord posRecord = new PositionWithRecord()
                {
                    RecordsCredit = new List<RecordModel>(),
                    RecordsDebit = new List<RecordModel>(),
                    Position = position
                };
                    
                var positionRecords = _mappingContext.AccountingScheme.Positions.Where(x => x.Position == position);

                // Chooses which side is split into several records for this scheme position. The
                // order of checks is: debit if the scheme has more than one debit line here;
                // otherwise credit if it has more than one credit line; otherwise credit for
                // SaleCorrection and FinanceCorrection; otherwise debit. Example: one gross debit
                // line with net and VAT credit lines gives Credit. The choice depends only on the
                // scheme and the character, so all pairs of one position get the same value.
                SettingSide splitSide;
                if (_mappingContext.AccountingScheme.Positions.Count(x => x.Position == position && x.Side == SettingSide.Debit) > 1)
                {
                    splitSide = SettingSide.Debit;
                }
                else if (_mappingContext.AccountingScheme.Positions.Count(x => x.Position == position && x.Side == SettingSide.Credit) > 1)
                {
                    splitSide = SettingSide.Credit;
                }
                else if ((_mappingContext.Character == enumFKDocumentCharacter.SaleCorrection) || (_mappingContext.Character == enumFKDocumentCharacter.FinanceCorrection))
                {
                    splitSide = SettingSide.Credit;
                }
                else
                {
                    splitSide = SettingSide.Debit;
                }
                
                // Each scheme line of this position is evaluated against the current request
                // position.
                foreach (var setting in positionRecords)
                {
                    // The values stay zero unless the setting's kind and position type match. A
                    // request position with no type is compared as the enum's default value.
                    decimal value = 0;
                    decimal valuePLN = 0;
                    
                    if (setting.Kind == SettingKind.Net)
                    {
                        if (setting.PositionType == posInIssue.PositionType.GetValueOrDefault())
                        {
                            valuePLN = posInIssue.NetValuePLN;
                            value = posInIssue.NetValue;
                        }
                    }
                    else if (setting.Kind == SettingKind.Gross)
                    {
                        if (setting.PositionType == posInIssue.PositionType.GetValueOrDefault())
                        {
                            valuePLN = posInIssue.GrossValuePLN;
                            value = posInIssue.GrossValue;
                        }
                    }
                    else if (setting.Kind == SettingKind.Vat)
                    {
                        if (setting.PositionType == posInIssue.PositionType.GetValueOrDefault())
                        {
                            valuePLN = posInIssue.VatValuePLN;
                            value = posInIssue.VatValue;
                        }

                        // do not write to the scheme line if the VAT is 0
                        if (valuePLN == 0)
                        {
                            continue;
                        }
                    }

                    // A zero PLN value, whether from a type mismatch or a zero amount, produces no
                    // record, so no account or dimension lookup runs for it.
                    if (valuePLN != 0)
                    {
                        // Can throw when a hash in the account cannot be resolved, as described on
                        // ReplaceAccountHashes.
                        string account = ReplaceAccountHashes(
                            setting.AccountNumber,
                            documentIssue, posInIssue);

                        // Dimensions are resolved separately for each record and can throw the
                        // warning exceptions of ReplaceDimensionHashes.
                        var mappedRecord = new RecordModel
                        {
                            Position = setting.Position,
                            Side = setting.Side,
                            Kind = setting.Kind,
                            ParallelWriteMode = setting.ParallelWriteMode,
                            PositionType = setting.PositionType,
                            Description = setting.Description,
                            Dimension01 = ReplaceDimensionHashes(setting.Dimension01, posInIssue, 1),
                            Dimension02 = ReplaceDimensionHashes(setting.Dimension02, posInIssue, 2),
                            Dimension03 = ReplaceDimensionHashes(setting.Dimension03, posInIssue, 3),
                            Dimension04 = ReplaceDimensionHashes(setting.Dimension04, posInIssue, 4),
                            Dimension05 = ReplaceDimensionHashes(setting.Dimension05, posInIssue, 5),
                            Dimension06 = ReplaceDimensionHashes(setting.Dimension06, posInIssue, 6),
                            Dimension07 = ReplaceDimensionHashes(setting.Dimension07, posInIssue, 7),
                            Dimension08 = ReplaceDimensionHashes(setting.Dimension08, posInIssue, 8),
                            Dimension09 = ReplaceDimensionHashes(setting.Dimension09, posInIssue, 9),
                            Dimension10 = ReplaceDimensionHashes(setting.Dimension10, posInIssue, 10),
                            SplitSide = splitSide,
                            Value = value,
                            ValuePLN = valuePLN,
                            Account = account,
                            PositionProduct = posInIssue.Product,
                            PositionDescription = posInIssue.Description
                        };
                        
                        if (setting.Side == SettingSide.Credit)
                            posRecord.RecordsCredit.Add(mappedRecord);
                        else
                            posRecord.RecordsDebit.Add(mappedRecord);
                    }
                }
                
                // Pairs that lack either side are dropped, because the grouping below reads
                // RecordsCredit[0] and RecordsDebit[0] and relies on both existing.
                if( posRecord.RecordsDebit.Count!=0 && posRecord.RecordsCredit.Count!=0 )
                    positionsWritedToRecord.Add(posRecord);
                
            }
        }
        
        // Rozszerzenie ran konta syntetycznego do wielu analityk, z poszczególnych rekordów, na osobne rekordy
        var mappedRecords = new List<RecordModel>();

        // Output position number, shared with the local function below and incremented once per
        // group. Output positions therefore run 1, 2, 3 across the whole document, regardless of
        // the scheme's position numbers.
        int counter = 1;
        
        for (int position = 1; position <= _mappingContext.AccountingScheme.Positions.Max(x => x.Position); position++)
        {
            // The first pair of the position supplies the split side and the parallel write mode
            // for all pairs of that position. Its debit list is non-empty because pairs without a
            // debit record were dropped.
            var positionsByDebitOrCredit = positionsWritedToRecord.FirstOrDefault(x => x.Position == position);

            if (positionsByDebitOrCredit != null)
            {
                var firstRec = positionsByDebitOrCredit.RecordsDebit[0];
                mappedRecords.AddRange(MapVirtualRecordFromOneRecord(firstRec.SplitSide.Value, position, firstRec.ParallelWriteMode)); 
            }
        }
        
        // For one scheme position, groups the pairs by the account and dimensions of the first
        // record on the side opposite the split side. Each group becomes one summary record on
        // that opposite side, followed by the split-side records regrouped by account, kind and
        // dimensions, each summed. Example: with split side Debit and three lines all credited to
        // "200-1" and debited to "401-1", "401-1" and "402-3", the result is one credit to 200-1
        // for the total, one debit to 401-1 for the first two lines, and one debit to 402-3.
        IEnumerable<RecordModel> MapVirtualRecordFromOneRecord(SettingSide splitSide, int positionIndex, ParallelWriteMode parallelWriteMode)
        {
            var records = new List<RecordModel>();
            
            bool isDebitOperation = splitSide == SettingSide.Debit;
            
            // The grouping key uses only the first opposite-side record's account and dimensions,
            // but the summed values include every opposite-side record of the pairs in the group.
            var inverseRecordGroups = positionsWritedToRecord.Where(x => x.Position == positionIndex)
                .GroupBy(x => isDebitOperation ? 
                    new
                    {
                        Account = x.RecordsCredit[0].Account,
                        Dimension01 = x.RecordsCredit[0].Dimension01, 
                        Dimension02= x.RecordsCredit[0].Dimension02, 
                        Dimension03 = x.RecordsCredit[0].Dimension03, 
                        Dimension04 = x.RecordsCredit[0].Dimension04, 
                        Dimension05 = x.RecordsCredit[0].Dimension05, 
                        Dimension06 = x.RecordsCredit[0].Dimension06, 
                        Dimension07 = x.RecordsCredit[0].Dimension07, 
                        Dimension08 = x.RecordsCredit[0].Dimension08, 
                        Dimension09 = x.RecordsCredit[0].Dimension09, 
                        Dimension10 = x.RecordsCredit[0].Dimension10, 
                    } 
                    : new
                    {
                        Account = x.RecordsDebit[0].Account,
                        Dimension01 = x.RecordsDebit[0].Dimension01, 
                        Dimension02= x.RecordsDebit[0].Dimension02, 
                        Dimension03 = x.RecordsDebit[0].Dimension03, 
                        Dimension04 = x.RecordsDebit[0].Dimension04, 
                        Dimension05 = x.RecordsDebit[0].Dimension05, 
                        Dimension06 = x.RecordsDebit[0].Dimension06, 
                        Dimension07 = x.RecordsDebit[0].Dimension07, 
                        Dimension08 = x.RecordsDebit[0].Dimension08, 
                        Dimension09 = x.RecordsDebit[0].Dimension09, 
                        Dimension10 = x.RecordsDebit[0].Dimension10, 
                    })
                .Select(x => new
                {
                    x.Key.Account,
                    x.Key.Dimension01, 
                    x.Key.Dimension02, 
                    x.Key.Dimension03, 
                    x.Key.Dimension04, 
                    x.Key.Dimension05, 
                    x.Key.Dimension06, 
                    x.Key.Dimension07, 
                    x.Key.Dimension08, 
                    x.Key.Dimension09, 
                    x.Key.Dimension10, 
                    Side = isDebitOperation ? SettingSide.Credit : SettingSide.Debit,
                    Value = x.SelectMany(y => isDebitOperation ? y.RecordsCredit : y.RecordsDebit).Sum(z => z.Value),
                    ValuePLN = x.SelectMany(y => isDebitOperation ? y.RecordsCredit : y.RecordsDebit).Sum(z => z.ValuePLN),
                    Records = x.SelectMany(y => isDebitOperation ? y.RecordsDebit : y.RecordsCredit),
                    PositionProduct = string.Join("/", x.SelectMany(y => isDebitOperation ? y.RecordsCredit : y.RecordsDebit).Select(y => y.PositionProduct).Where(y => !string.IsNullOrEmpty(y)).Distinct()),
                    PositionDescription = string.Join("/", x.SelectMany(y => isDebitOperation ? y.RecordsCredit : y.RecordsDebit).Select(y => y.PositionDescription).Where(y => !string.IsNullOrEmpty(y)).Distinct()),
                    Kind = _mappingContext.AccountingScheme.Positions.FirstOrDefault(y =>
                        y.Position == positionIndex && y.Side == (isDebitOperation ? SettingSide.Credit : SettingSide.Debit)).Kind,
                    Description = _mappingContext.AccountingScheme.Positions.FirstOrDefault(y =>
                        y.Position == positionIndex && y.Side == (isDebitOperation ? SettingSide.Credit : SettingSide.Debit))?.Description
                });
            
            foreach (var inverseRecordGroup in inverseRecordGroups)
            {
                // The summary record takes its Kind and Description from the first scheme line on
                // the opposite side of this position, and its Position from the shared counter.
                records.Add(new RecordModel()
                {
                    Account =inverseRecordGroup.Account,
                    Dimension01 = inverseRecordGroup.Dimension01,
                    Dimension02 = inverseRecordGroup.Dimension02,
                    Dimension03 = inverseRecordGroup.Dimension03,
                    Dimension04 = inverseRecordGroup.Dimension04,
                    Dimension05 = inverseRecordGroup.Dimension05,
                    Dimension06 = inverseRecordGroup.Dimension06,
                    Dimension07 = inverseRecordGroup.Dimension07,
                    Dimension08 = inverseRecordGroup.Dimension08,
                    Dimension09 = inverseRecordGroup.Dimension09,
                    Dimension10 = inverseRecordGroup.Dimension10,
                    Side = inverseRecordGroup.Side,
                    Kind = inverseRecordGroup.Kind,
                    PositionProduct = inverseRecordGroup.PositionProduct,
                    PositionDescription = inverseRecordGroup.PositionDescription,
                    Description = inverseRecordGroup.Description,
                    Value = inverseRecordGroup.Value,
                    ValuePLN = inverseRecordGroup.ValuePLN,
                    Position = counter,
                    ParallelWriteMode = parallelWriteMode
                    });

                // Split-side records are merged when their account, kind and all ten dimensions
                // are equal. Their product and description texts become the distinct non-empty
                // values joined with "/".
                foreach (var oppositeGroup in inverseRecordGroup.Records.GroupBy(x => new
                         {
                             x.Account,
                             x.Kind,
                             x.Dimension01,
                             x.Dimension02,
                             x.Dimension03,
                             x.Dimension04,
                             x.Dimension05,
                             x.Dimension06,
                             x.Dimension07,
                             x.Dimension08,
                             x.Dimension09,
                             x.Dimension10
                         }))
                {
                    // The description comes from the scheme line with the same kind, position and
                    // side; if no line matches, it stays null.
                    records.Add(new RecordModel()
                    {
                        Account = oppositeGroup.Key.Account,
                        Dimension01 = oppositeGroup.Key.Dimension01,
                        Dimension02 = oppositeGroup.Key.Dimension02,
                        Dimension03 = oppositeGroup.Key.Dimension03,
                        Dimension04 = oppositeGroup.Key.Dimension04,
                        Dimension05 = oppositeGroup.Key.Dimension05,
                        Dimension06 = oppositeGroup.Key.Dimension06,
                        Dimension07 = oppositeGroup.Key.Dimension07,
                        Dimension08 = oppositeGroup.Key.Dimension08,
                        Dimension09 = oppositeGroup.Key.Dimension09,
                        Dimension10 = oppositeGroup.Key.Dimension10,
                        Kind = oppositeGroup.Key.Kind,
                        Position = counter,
                        Side = isDebitOperation ? SettingSide.Debit : SettingSide.Credit,
                        PositionProduct = string.Join("/", oppositeGroup.Select(y => y.PositionProduct).Where(y => !string.IsNullOrEmpty(y)).Distinct()),
                        PositionDescription = string.Join("/", oppositeGroup.Select(y => y.PositionDescription).Where(y => !string.IsNullOrEmpty(y)).Distinct()),
                        Description = _mappingContext.AccountingScheme.Positions.FirstOrDefault(y =>
                            y.Kind == oppositeGroup.Key.Kind && y.Position == positionIndex && y.Side == (isDebitOperation ? SettingSide.Debit : SettingSide.Credit))?.Description,
                        Value = oppositeGroup.Sum(x => x.Value),
                        ValuePLN = oppositeGroup.Sum(x => x.ValuePLN),
                        ParallelWriteMode = parallelWriteMode
                    });
                }
                    
                // Each group gets its own output position, so several groups from one scheme
                // position become consecutive positions.
                counter++;
            }

            return records;
        }

        return mappedRecords;
    }

    /* ### CONVERT ACCOUNTING POSITIONS TO FUNCTIONAL ACCOUNT NUMBERS ### */

    #region Replace hashes

    /// <summary>
    /// Replaces hashes in the account number a proper values or exception on error.
    /// </summary>
    /// <param name="account"></param>
    /// <param name="issue"></param>
    /// <param name="issuePosition"></param>
    /// <returns></returns>
    /// <exception cref="ContractorTypePositionNotFoundException"></exception>
    /// <exception cref="DepartmentNotFoundException"></exception>
    /// <exception cref="ProductPositionNotFoundException"></exception>
    /// <exception cref="ProductTypePositionNotFoundException"></exception>
    /// <exception cref="RecordAnalyticsExceededException"></exception>
    private string ReplaceAccountHashes(string account, BusinessDocumentIssueV2026_2Request issue, BusinessDocumentPositionIssue issuePosition)
    {
        // toReturn is the account being expanded, while account keeps this call's input so the
        // loop below can detect when nothing was replaced.
        string toReturn = account;

        // Codes are checked in a fixed order. "#RK", "#RT" and "#RC" do not contain "#K", "#T" or
        // "#D", so the single-letter checks cannot match inside them. Here "#D" means department,
        // unlike the "#D" date token in content and descriptions.
        if (toReturn.Contains("#RK"))
        {
            // Replaces every occurrence with the position found for the request's contractor type,
            // going through the cache.
            toReturn = toReturn.Replace(
                "#RK",
                TryGetPosition("#RK", 
                    issue.ContractorType,
                    DictionaryType.ContractorType,
                    x => new ContractorTypePositionNotFoundException(x)));
        }

        if (toReturn.Contains("#D"))
        {
            toReturn = toReturn.Replace(
                "#D",
                TryGetPosition(
                    "#D", 
                    issue.Department,
                    DictionaryType.Department,
                    x => new DepartmentNotFoundException(x)));
        }

        if (toReturn.Contains("#K"))
        {
            // #K needs no lookup, because it is the contractor position from the context. Example:
            // "202-#K" with contractor position 1530 becomes "202-1530".
            toReturn = toReturn.Replace("#K", _mappingContext.ContractorPosition.ToString());
        }

        if (toReturn.Contains("#T"))
        {
            // Product, product type and cost type come from the request position, so the same
            // scheme account can expand differently for each position.
            toReturn = toReturn.Replace(
                "#T",
                TryGetPosition(
                    "#T", 
                    issuePosition.Product,
                    DictionaryType.Product,
                    x => new ProductPositionNotFoundException(x)));
        }

        if (toReturn.Contains("#RT"))
        {
            toReturn = toReturn.Replace(
                "#RT",
                TryGetPosition(
                    "#RT", 
                    issuePosition.ProductType,
                    DictionaryType.ProductType,
                    x => new ProductTypePositionNotFoundException(x)));
        }
        
        if (toReturn.Contains("#RC"))
        {
            toReturn = toReturn.Replace(
                "#RC",
                TryGetPosition(
                    "#RC", 
                    issuePosition.CostType,
                    DictionaryType.CostType,
                    x => new CostTypePositionNotFoundException(x)));
        }

        // Repeats while any '#' is left. More than six '-' segments (the synthetic level plus five
        // analytics, the levels the conversion parses) throws. A string still equal to this call's
        // input throws as an unknown hash. Otherwise the whole expansion runs again on the result,
        // so positions that themselves contain hashes are expanded too.
        void CheckHashAndReplace()
        {
            while (toReturn.Contains("#"))
            {
                if (toReturn.Split('-').Length > 6)
                {
                    throw new RecordAnalyticsExceededException("Rozwinięcie konta " + toReturn + " przekracza maksymalny poziom analityki [5].");
                }

                if (toReturn == account)
                {
                    throw new RecordAnalyticsExceededException("Rozwinięcie konta " + toReturn + " zawiera nieznany hash.");
                }

                toReturn = ReplaceAccountHashes(toReturn, issue, issuePosition);
            }
        }

        // Checks the twenty additional dictionary codes "#A01" to "#A20". Because every code has
        // two digits, one code never matches inside another.
        for (int i = 1; i <= 20; i++)
        {
            var dictionaryCode = "#A" + i.ToString().PadLeft(2, '0');

            if (toReturn.Contains(dictionaryCode))
            {
                // The value comes from the request position's matching AccountNN property.
                var dictValue = AdditionalDictionaryProperty(dictionaryCode, issuePosition);

                // In FillAccount mode the value is translated through the dictionary lookup. In
                // FillAccountAndDimensions or FillDimensions mode it is inserted as given. Any
                // other configuration, including no entry for the code, throws a warning.
                if (AdditionalDictionaryElementsConfig.Any(e => e.Code == dictionaryCode && e.DictionaryWorkMode == DictionaryWorkMode.FillAccount))
                {
                    var dictType = AdditionalDictionaryType(dictionaryCode);

                    toReturn = toReturn.Replace(
                        dictionaryCode,
                        TryGetPosition(dictionaryCode, dictValue, dictType,
                        x => new AdditionalAccountPositionNotFoundException(dictionaryCode, x)));
                }
                else if (AdditionalDictionaryElementsConfig.Any(e => e.Code == dictionaryCode && (e.DictionaryWorkMode == DictionaryWorkMode.FillAccountAndDimensions ||
                                                                                                  e.DictionaryWorkMode == DictionaryWorkMode.FillDimensions)))
                {
                    toReturn = toReturn.Replace(dictionaryCode, dictValue);
                }
                else
                {
                    throw new WarningException(ErrorMessages.AdditionalAccountPositionNotFound(dictionaryCode, dictValue));
                }

                // Runs after each code, so any remaining hash is resolved before the next code is
                // examined.
                CheckHashAndReplace();
            }
        }

        // Final pass that resolves hashes left when no additional dictionary code was present.
        CheckHashAndReplace();

        return toReturn;
    }

    /// <summary>
    /// Returns the cached position for (code, value). On a miss it asks the data adapter, throws
    /// the exception built by the factory from the value when the answer is blank, and caches any
    /// non-blank answer. The code is part of the key, so the same value under two codes is looked
    /// up twice.
    /// </summary>
    private string TryGetPosition(string dictCode, string dictValue, DictionaryType dictType, Func<string, Exception> exception)
    {
        if (!_accounts.TryGetValue((dictCode, dictValue), out string position))
        {
            position = _fkSettingsDataAdapter.Value.GetPosition(dictValue, dictType);

            if (string.IsNullOrWhiteSpace(position))
            {
                throw exception(dictValue);
            }

            _accounts[(dictCode, dictValue)] = position;
        }

        return position;
    }

    /// <summary>
    /// Resolves one dimension from an additional dictionary code such as "#A03" set on a scheme
    /// line; a blank code means no dimension. The value is read from the position's matching
    /// AccountNN property and must not be blank. FillAccount mode translates it through the
    /// dictionary, FillDimensionsByValue and FillDimensions use it directly, and any other mode
    /// leaves an empty string. The result must exist at this dimension index, or a warning is
    /// thrown. A code outside "#A01" to "#A20" throws NotSupportedException.
    /// </summary>
    private string ReplaceDimensionHashes(string dictionaryCode, BusinessDocumentPositionIssue issuePosition, int dimensionIndex)
    {
        if (string.IsNullOrWhiteSpace(dictionaryCode))
        {
            return null;
        }

        var dictValue = AdditionalDictionaryProperty(dictionaryCode, issuePosition);

        if (string.IsNullOrWhiteSpace(dictValue))
        {
            throw new WarningException(ErrorMessages.MissingAdditionalDictionaryForDimension(dictionaryCode, dimensionIndex));
        }

        string dimension = string.Empty;

        if (AdditionalDictionaryElementsConfig.Any(e => e.Code == dictionaryCode && e.DictionaryWorkMode == DictionaryWorkMode.FillAccount))
        {
            var dictType = AdditionalDictionaryType(dictionaryCode);

            dimension = TryGetDimension(dictionaryCode, dictValue, dictType,
                x => new WarningException(ErrorMessages.AdditionalDimensionNotFound(dictionaryCode, x)));
        }
        else if (AdditionalDictionaryElementsConfig.Any(e => e.Code == dictionaryCode && (e.DictionaryWorkMode == DictionaryWorkMode.FillDimensionsByValue ||
                                                                                          e.DictionaryWorkMode == DictionaryWorkMode.FillDimensions)))
        {
            dimension = dictValue;
        }

        if (!_fkSettingsDataAdapter.Value.CheckIsDimensionExist(dimension, dimensionIndex))
        {
            throw new WarningException(ErrorMessages.AdditionalDimensionWithIndexNotFound(dimension, dimensionIndex));
        }

        return dimension;
    }

    /// <summary>
    /// Uses the same cache-then-adapter pattern as TryGetPosition, with the dimension cache and the
    /// adapter's dimension lookup.
    /// </summary>
    private string TryGetDimension(string dictCode, string dictValue, DictionaryType dictType, Func<string, Exception> exception)
    {
        if (!_dimensions.TryGetValue((dictCode, dictValue), out string position))
        {
            position = _fkSettingsDataAdapter.Value.GetDimension(dictValue, dictType);

            if (string.IsNullOrWhiteSpace(position))
            {
                throw exception(dictValue);
            }

            _dimensions[(dictCode, dictValue)] = position;
        }

        return position;
    }

    /// <summary>
    /// Maps "#A01" to "#A20" onto Analytic1 to Analytic20; any other code throws
    /// NotSupportedException.
    /// </summary>
    private static DictionaryType AdditionalDictionaryType(string dictionaryCode)
    {
        return dictionaryCode switch
        {
            "#A01" => DictionaryType.Analytic1,
            "#A02" => DictionaryType.Analytic2,
            "#A03" => DictionaryType.Analytic3,
            "#A04" => DictionaryType.Analytic4,
            "#A05" => DictionaryType.Analytic5,
            "#A06" => DictionaryType.Analytic6,
            "#A07" => DictionaryType.Analytic7,
            "#A08" => DictionaryType.Analytic8,
            "#A09" => DictionaryType.Analytic9,
            "#A10" => DictionaryType.Analytic10,
            "#A11" => DictionaryType.Analytic11,
            "#A12" => DictionaryType.Analytic12,
            "#A13" => DictionaryType.Analytic13,
            "#A14" => DictionaryType.Analytic14,
            "#A15" => DictionaryType.Analytic15,
            "#A16" => DictionaryType.Analytic16,
            "#A17" => DictionaryType.Analytic17,
            "#A18" => DictionaryType.Analytic18,
            "#A19" => DictionaryType.Analytic19,
            "#A20" => DictionaryType.Analytic20,
            _ => throw new NotSupportedException(),
        };
    }

    /// <summary>
    /// Reads the request position property that matches the code, "#A01" giving Account01 and so
    /// on; any other code throws NotSupportedException.
    /// </summary>
    private static string AdditionalDictionaryProperty(string dictionaryCode, BusinessDocumentPositionIssue position)
    {
        return dictionaryCode switch
        {
            "#A01" => position.Account01,
            "#A02" => position.Account02,
            "#A03" => position.Account03,
            "#A04" => position.Account04,
            "#A05" => position.Account05,
            "#A06" => position.Account06,
            "#A07" => position.Account07,
            "#A08" => position.Account08,
            "#A09" => position.Account09,
            "#A10" => position.Account10,
            "#A11" => position.Account11,
            "#A12" => position.Account12,
            "#A13" => position.Account13,
            "#A14" => position.Account14,
            "#A15" => position.Account15,
            "#A16" => position.Account16,
            "#A17" => position.Account17,
            "#A18" => position.Account18,
            "#A19" => position.Account19,
            "#A20" => position.Account20,
            _ => throw new NotSupportedException(),
        };
    }
    #endregion
}
