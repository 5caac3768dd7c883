/*
 * Turns a legacy document object, read by string field keys, into the versioned document response,
 * and from that into the older document view model through AutoMapper. It also builds list
 * elements and a paged wrapper from list models. The versioned Map copies scalar fields by key,
 * parses the marker, the e-archive GUID and the comma-separated JPK_V7 flags, and then hands each
 * child collection to its own injected mapper. Each child object is disposed once it has been
 * mapped. The older Map runs through the versioned one, so any change to the field mapping reaches
 * both results.
 */
using System;
using AutoMapper;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.V2026_1;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;
using Dokument = PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Document;
using IDocumentV2026_1Mapper = PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1.IDocumentMapper;


namespace PrilaDex.WebAPI.Module.FKF.Documents.Services.Mappers
{
    /// <summary>
    /// Both interfaces declare Map(CPDokument), so each is implemented explicitly, and a caller
    /// needs a reference typed as the matching interface to pick a version.
    /// </summary>
    public class DocumentMapper : IDocumentMapper, IDocumentV2026_1Mapper
    {
        private readonly IDocumentRecordMapper _documentRecordMapper;
        private readonly IFeatureMapper _documentFeatureMapper;
        private readonly IDocumentVatRegisterMapper _documentVatRegisterMapper;
        private readonly IDocumentSettlementMapper _documentSettlementMapper;
        private readonly IDocumentTransactionMapper _documentTransactionMapper;
        private readonly IDocumentRelationMapper _documentRelationMapper;
        private readonly IDocumentVatRegisterCurrencyMapper _documentVatRegisterCurrencyMapper;

        /// <summary>
        /// This is used only to turn the versioned response into the older Dokument, so an
        /// AutoMapper map between those two types must be configured.
        /// </summary>
        private readonly IMapper _mapper;

        public DocumentMapper(
            IDocumentRecordMapper documentRecordMapper,
            IFeatureMapper documentFeatureMapper,
            IDocumentVatRegisterMapper documentVatRegisterMapper,
            IDocumentSettlementMapper documentSettlementMapper,
            IDocumentTransactionMapper documentTransactionMapper,
            IDocumentRelationMapper documentRelationMapper,
            IDocumentVatRegisterCurrencyMapper documentVatRegisterCurrencyMapper,
            IMapper mapper)
        {
            this._documentRecordMapper = documentRecordMapper;
            this._documentFeatureMapper = documentFeatureMapper;
            this._documentVatRegisterMapper = documentVatRegisterMapper;
            this._documentSettlementMapper = documentSettlementMapper;
            this._documentTransactionMapper = documentTransactionMapper;
            this._documentRelationMapper = documentRelationMapper;
            this._documentVatRegisterCurrencyMapper = documentVatRegisterCurrencyMapper;

            this._mapper = mapper;
        }


        /// <summary>
        /// An explicit interface member cannot be called on this directly, so the cast is needed to
        /// reach the versioned Map that builds the data.
        /// </summary>
        Dokument IDocumentMapper.Map(CPDokument model)
        {
            var result = ((IDocumentV2026_1Mapper)this).Map(model);
            return _mapper.Map<Dokument>(result);
        }

        DocumentV2026_1Response IDocumentV2026_1Mapper.Map(CPDokument model)
        {
            // A null source yields null rather than an empty response, and callers must allow for
            // that.
            if (model == null)
            {
                return null;
            }

            // Amounts pass through Convert.ToDecimal, while the enum fields are cast straight from
            // the stored values, so those values must match the enum's underlying numbers.
            var result = new DocumentV2026_1Response
            {
                Id = model["id"],
                DocumentNumber = model["nazwa"],
                Source = (enumDocumentSource)model["zrodlo"],
                YearId = model["rokid"],
                SettlementId = model["idrozrach"],

                DocumentDate = model["datadok"],
                PeriodDate = model["dataokr"],
                OperationDate = model["dataoper"],
                IssueDate = model["datawpr"],
                ReceiptDate = model["datawpl"],
                TypeCode = model["skrot"],
                NumberInSeries = model["numer"],
                Content = model["tresc"],
                ContractorPosition = model["kontrahent"],
                TrilateralContractorPosition = model["kontrahenttt"],
                BuyerOrSellerContractorPosition = model["kontrahentSprzedawcaLubNabywca"],

                Value = Convert.ToDecimal(model["wkwota"]),
                ValuePLN = Convert.ToDecimal(model["kwota"]),
                ValueParallel = Convert.ToDecimal(model["kwotazrow"]),
                Currency = model["waluta"],
                CurrencyRate = Convert.ToDecimal(model["kurs"]),
                CurrencyRateTableId = model["tabela"],
                CurrencyRateType = (enumCurrencyRateType)model["typkursu"],

                ValueOffVatRegistry = Convert.ToDecimal(model["kwotaPozaRej"]),
                OpeningBalance = Convert.ToDecimal(model["saldoPoczRK"]),
                RecordsBalance = Convert.ToDecimal(model["saldoZapRK"]),
                CorrectionDate = model["dataKor"],
                CorrectionNumber = model["nazwaKor"],

            };

            // TryParse sets 0 when it fails, so a marker of "12" gives 12, while an empty or
            // non-numeric marker gives 0 and raises no error.
            Int32.TryParse(model["znacznik"], out int markerOut);
            result.Marker = markerOut;
            result.SplitPaymentType = (enumFKSplitPaymentType)model["mppFlags"];

            result.ClearenceDate = model["dataOdprawy"];
            result.StatusKSeF = (enumKSeFInvoiceStatus)model["statusKsef"];
            // If the text is not a valid GUID, eArchiveId keeps its default value instead of
            // throwing.
            if (Guid.TryParse(model["guidEarch"], out System.Guid eArchivumOut))
            {
                result.eArchiveId = eArchivumOut;
            }
            result.NumberKSeF = model["numerKsef"];
            result.MaturityDate = model["terminPlatnosci"];
            result.PaymentDate = model["dataZaplaty"];
            result.Origin = model["pochodzenie"];
            result.IssueDateKSeF = model["dataWystawieniaKsef"];


            // An empty or whitespace-only attribute string means no JPK_V7 attributes, so the
            // flags are set to None.
            if (string.IsNullOrWhiteSpace(model["JPK_V7"]))
            {
                result.JPK_V7Attributes = enumJPK_V7DocumentAttribute.None;
            }
            else
            {


                // Each comma-separated item is trimmed of spaces and ORed into the flags, which
                // start from the default. Items that do not parse are skipped silently. For
                // example, "A, B" gives A|B when A and B are member names, and "A,,Z" gives just A
                // when Z is unknown. Enum.TryParse matches names case-sensitively here and also
                // accepts numeric text.
                foreach (var item in ((string)model["JPK_V7"]).Split(','))
                {
                    if (Enum.TryParse(item.Trim(' '), out enumJPK_V7DocumentAttribute valueJPK_V7))
                    {
                        result.JPK_V7Attributes |= valueJPK_V7;
                    }
                }
            }


            // Each child object is wrapped in using, so it is disposed right after its collection
            // is mapped, and it must not be kept by the child mappers.
            using (CPZapis zapis = model.Zapis)
            {
                result.Records = _documentRecordMapper.MapList(zapis);
            }
            using (CPRozliczenie rozliczenie = model.Rozliczenie)
            {
                result.Settlements = _documentSettlementMapper.MapList(rozliczenie);
            }
            using (CPTransakcja transakcja = model.Transakcja)
            {
                result.Transactions = _documentTransactionMapper.MapList(transakcja);
            }
            using (CRejestrVAT rejestrVAT = model.RejestrVAT)
            {
                result.VatRegisters = _documentVatRegisterMapper.MapList(rejestrVAT);
                // One VAT position object is moved in turn to the VAT exchange rate and then to
                // the CIT/PIT rate, and it is mapped after each move. Each Map reads the
                // position's current state, so swapping the calls would attach the wrong rate to
                // each field.
                using (CPPozycjaVAT pozycjaVAT = rejestrVAT.PozycjaVAT)
                {
                    pozycjaVAT.MoveKursVAT();
                    result.CurrencyVAT = _documentVatRegisterCurrencyMapper.Map(pozycjaVAT);
                    pozycjaVAT.MoveKursCITPIT();
                    result.CurrencyCIT_PIT = _documentVatRegisterCurrencyMapper.Map(pozycjaVAT);
                }
            }
            using (CPCecha cecha = model.Cecha)
            {
                result.Features = _documentFeatureMapper.MapList(cecha);
            }
            return result;
        }

        /// <summary>
        /// Builds the lighter list row from an already-typed model and copies only the summary
        /// fields. A null model yields null.
        /// </summary>
        public DocumentListElement MapListElement(DocumentListElementModel model)
        {
            if (model == null)
            {
                return null;
            }

            return new DocumentListElement
            {
                Id = model.Oid,
                YearId = model.YearOid,
                Source = (enumDocumentSource)model.Source,
                DocumentNumber = model.DocumentNumber,
                TypeCode = model.TypeCode,
                NumberInSeries = model.NumberInSeries,
                Content = model.Content,

                DocumentDate = model.DocumentDate,
                PeriodDate = model.PeriodDate,
                OperationDate = model.OperationDate,
                IssueDate = model.IssueDate,
                ReceiptDate = model.ReceiptDate,
                ContractorPosition = model.ContractorPosition,

                Value = model.Value,
                ValuePLN = model.ValuePLN,
                Currency = model.Currency,
            };
        }

        /// <summary>
        /// A null sequence yields null and not an empty list. A null item inside the sequence
        /// becomes a null entry, because the single-element overload returns null for it.
        /// </summary>
        public System.Collections.Generic.List<DocumentListElement> MapListElement(System.Collections.Generic.IEnumerable<DocumentListElementModel> models)
        {
            if (models == null)
            {
                return null;
            }

            System.Collections.Generic.List<DocumentListElement> result = new System.Collections.Generic.List<DocumentListElement>();
            
            foreach (var item in models)
            {
                result.Add(MapListElement(item));
            }

            return result;
        }

        /// <summary>
        /// The data is passed unchanged to the list overload, so null data leaves Data null.
        /// totalElementCount is stored as given, as the overall total, and is not checked against
        /// the number of items on this page.
        /// </summary>
        public PrilaDex.WebAPI.Interface.ViewModels.Page<DocumentListElement> MapPagedDocument(int page, int limitPerPage, enumOrderByType orderByType, System.Collections.Generic.IEnumerable<DocumentListElementModel> data, int totalElementCount)
        {
            return new PrilaDex.WebAPI.Interface.ViewModels.Page<DocumentListElement>
            {
                Data = MapListElement(data),
                PageNumber = page,
                LimitPerPage = limitPerPage,
                OrderBy = orderByType,
                TotalItems = totalElementCount
            };
        }
    }
}
