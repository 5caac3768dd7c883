/*
 * Maps an accounting-record cursor into DocumentRecord view models, reading each field through the
 * cursor's string indexer and a few typed properties. MapList walks the cursor row by row and
 * calls Map on the same object, so Map always reads whichever row is current. Feature, settlement
 * and transaction collections are handed to the three injected mappers, which turn each child
 * cursor into a list before it is disposed.
 */
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Common.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;
using System;
using System.Collections.Generic;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services.Mappers
{
    public class DocumentRecordMapper : IDocumentRecordMapper
    {
        private readonly IFeatureMapper documentFeatureMapper;
        private readonly IDocumentSettlementMapper documentSettlementMapper;
        private readonly IDocumentTransactionMapper documentTransactionMapper;

        public DocumentRecordMapper(IFeatureMapper documentFeatureMapper, IDocumentSettlementMapper documentSettlementMapper, IDocumentTransactionMapper documentTransactionMapper)
        {
            this.documentFeatureMapper = documentFeatureMapper;
            this.documentSettlementMapper = documentSettlementMapper;
            this.documentTransactionMapper = documentTransactionMapper;
        }

        /// <summary>
        /// Returns null for a null cursor, otherwise a record built from the current row only; it
        /// does not move the cursor.
        /// </summary>
        public DocumentRecord Map(CPZapis model)
        {
            if (model == null)
                return null;

            DocumentRecord result = new DocumentRecord();

            result.Id = model["id"];
            result.No = model["pozycja"];
            result.SplitNo = model["rozbicie"];

            result.Account = model.Konto;
            result.Account_Full = new Account()
            {
                Synthetic = model["synt"],
                Analytic1 = model["poz1"],
                Analytic2 = model["poz2"],
                Analytic3 = model["poz3"],
                Analytic4 = model["poz4"],
                Analytic5 = model["poz5"],
            };

            result.Side = (PrilaDex.WebAPI.Interface.Enums.enumSideType)model["strona"];

            result.SplitType = (enumSplitType)model["typrozb"];

            // The opposing-account type depends on both the side and this value: Debit with -1
            // gives Debit, Credit with 1 gives CreditCredit. Any value other than -1, 1 or 3, or a
            // side other than Debit or Credit, leaves SplitOpposingAccountType at its default.
            int splitNo = model["nrrozbkp"];
            switch (result.Side)
            {
                case enumSideType.Debit:
                    if (splitNo == -1)
                        result.SplitOpposingAccountType = enumSplitOpposingAccountType.Debit;
                    else if (splitNo == 1)
                        result.SplitOpposingAccountType = enumSplitOpposingAccountType.Credit;
                    else if (splitNo == 3)
                        result.SplitOpposingAccountType = enumSplitOpposingAccountType.Other;
                    break;
                case enumSideType.Credit:
                    if (splitNo == -1)
                        result.SplitOpposingAccountType = enumSplitOpposingAccountType.CreditDebit;
                    else if (splitNo == 1)
                        result.SplitOpposingAccountType = enumSplitOpposingAccountType.CreditCredit;
                    else if (splitNo == 3)
                        result.SplitOpposingAccountType = enumSplitOpposingAccountType.CreditOther;
                    break;
            }

            result.ParallelType = (enumParallelType)model["zapisRownolegly"];

            // Convert.ToBoolean turns a numeric field into true for any non-zero value and false
            // for zero.
            result.RecordVat = Convert.ToBoolean(model["zapisvat"]);
            result.Description = model["opis"];
            result.DescriptionKind = (enumRecordDecsriptionKind)model["typopisu"];

            // The "kwota" field goes to ValuePLN and "wkwota" to Value; CurrencyRate comes from
            // "kurs", and all three are converted to decimal.
            result.ValuePLN = Convert.ToDecimal(model["kwota"]);
            result.Value = Convert.ToDecimal(model["wkwota"]);
            result.Currency = model["waluta"];
            result.CurrencyRateTableId = model["tabela"];
            result.CurrencyRateType = (enumCurrencyRateType)model["typkursu"];
            result.CurrencyRate = Convert.ToDecimal(model["kurs"]);

            result.DocumentNumber = model["numerDok"];

            result.ReportAccount = Convert.ToBoolean(model["kontoRap"]);

            result.KPKWDate = model["dataKPKW"];

            // Each child cursor is disposed as soon as its mapper returns, so the mapper must
            // build its whole list before then rather than keep the cursor.
            using (CPCecha cechaList = model.Cecha)
            {
                result.Features = documentFeatureMapper.MapList(cechaList);
            }

            using (CPRozliczenie rozliczenieList = model.Rozliczenie)
            {
                result.Settlements = documentSettlementMapper.MapList(rozliczenieList);
            }

            using (CPTransakcja transakcjaList = model.Transakcja)
            {
                result.Transactions = documentTransactionMapper.MapList(transakcjaList);
            }

            return result;
        }

        /// <summary>
        /// Returns null for a null cursor and an empty list when it has no rows.
        /// </summary>
        public List<DocumentRecord> MapList(CPZapis recordModels)
        {
            if (recordModels == null)
                return null;

            List<DocumentRecord> result = new List<DocumentRecord>();

            // The cursor is rewound first, so the list always starts at the first row, whatever
            // row the caller left current.
            recordModels.MoveFirst();
            // The loop runs while EOF equals zero and stops on any non-zero value.
            while (recordModels.EOF == 0)
            {
                // Map reads the row the cursor is on, so MoveNext must come after it; without
                // MoveNext the loop would never end.
                result.Add(Map(recordModels));
                recordModels.MoveNext();
            }

            return result;
        }
    }
}
