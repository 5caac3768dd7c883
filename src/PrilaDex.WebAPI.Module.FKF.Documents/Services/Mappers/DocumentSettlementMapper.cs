/*
 * Converts settlement rows read by key from a CPRozliczenie cursor into DocumentSettlement view
 * models. MapList steps the cursor and calls Map at each position, so Map reads whatever row the
 * cursor is on.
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
    public class DocumentSettlementMapper : IDocumentSettlementMapper
    {
        /// <summary>
        /// Returns null for a null source; otherwise fills every field from the current row,
        /// converting amounts and rates to decimal.
        /// </summary>
        public DocumentSettlement Map(CPRozliczenie model)
        {
            if (model == null)
            {
                return null;
            }

            DocumentSettlement documentSettlement = new DocumentSettlement()
            {
                Id = model["rozliczenie"],
                TransactionId = model["transakcja"],
                Side = (enumSideType)model["strona"],
                Account = Convert.ToString(model["synt"]),
                Account_Full = new Account()
                {
                    Synthetic = model["synt"],
                    Analytic1 = model["poz1"],
                    Analytic2 = model["poz2"],
                    Analytic3 = model["poz3"],
                    Analytic4 = model["poz4"],
                    Analytic5 = model["poz5"]
                },
                Value = Convert.ToDecimal(model["kwota_w"]),
                ValuePLN = Convert.ToDecimal(model["kwota"]),
                Currency = model["waluta"],
                CurrencyRate = Convert.ToDecimal(model["kurs"]),
                CurrencyForeign = model["walutaObca"],
                CurrencyRateForeign = Convert.ToDecimal(model["kursWO"]),
                ValueForeign = Convert.ToDecimal(model["rozliczonoWO"]),
                SettledDocument = model["dokRozliczany"]
            };

            // Builds the dashed account code from the synthetic part plus each nonzero analytic
            // level in order; for example synt 201, poz1 3, poz2 0, poz3 7 gives "201-3-7". Zero
            // levels are skipped even between nonzero ones.
            for (int i = 1; i <= 5; i++)
            {
                int analitic = Convert.ToInt32(model[$"poz{i}"]);
                if (analitic != 0)
                {
                    documentSettlement.Account = $"{documentSettlement.Account}-{analitic.ToString()}";
                }
            }

            return documentSettlement;
        }

        public List<DocumentSettlement> MapList(CPRozliczenie settlementModels)
        {
            if (settlementModels == null)
            {
                return null;
            }

            List<DocumentSettlement> result = new List<DocumentSettlement>();

            // Iterates until the cursor returns id 0, passing the same object to Map each time. A
            // cursor with no rows yields an empty list, not null.
            for (int id = settlementModels.MoveFirst(1); id != 0; id = settlementModels.MoveNext())
            {
                result.Add(Map(settlementModels));
            }

            return result;
        }
    }
}
