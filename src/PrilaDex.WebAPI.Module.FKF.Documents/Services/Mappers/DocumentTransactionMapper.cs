/*
 * Turns transaction records read through a cursor-style record object into DocumentTransaction
 * view models. Map reads the fields of whichever record the object is currently positioned on, and
 * MapList walks the records with MoveFirst and MoveNext, calling Map once per record. Map
 * therefore depends on the caller having positioned the cursor first.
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
    public class DocumentTransactionMapper : IDocumentTransactionMapper
    {
        public DocumentTransaction Map(CPTransakcja model)
        {
            // A null record yields a null view model, not an empty one.
            if (model is null) return null;

            // The account text is the synthetic part followed by each non-zero analytic position,
            // hyphen-joined; for example synt "201" with poz1 3, poz2 0 and poz3 12 gives
            // "201-3-12", since zero positions are dropped but later ones are still appended.
            string account = Convert.ToString(model["synt"]);
            for (int i = 1; i <= 5; i++)
            {
                int analytic = Convert.ToInt32(model[string.Format("poz{0}", i)]);
                if (analytic != 0)
                {
                    account = account + "-" + analytic.ToString();
                }
            }

            var vm = new DocumentTransaction
            {
                Id = Convert.ToInt32(model["transakcja"]),
                Side = (enumSideType)Convert.ToInt32(model["strona"]),
                Account = account,
                Account_Full = new Account
                {
                    Synthetic = model["synt"],
                    Analytic1 = model["poz1"],
                    Analytic2 = model["poz2"],
                    Analytic3 = model["poz3"],
                    Analytic4 = model["poz4"],
                    Analytic5 = model["poz5"]
                },
                MaturityDate = model["termin"],
                Advance = Convert.ToBoolean(model["zaliczka"]),
                Value = Convert.ToDecimal(model["kwota_w"]),
                ValuePLN = Convert.ToDecimal(model["kwota"]),
                Currency = model["waluta"],
                CurrencyRate = Convert.ToDecimal(model["kurs"]),
                InterestType = (enumTransactionInterestType)model["ustawowe"],
                InterestRate = Convert.ToDecimal(model["stopa"]),
                RKP = Convert.ToDecimal(model["podstawaRKP"])
            };

            int rachBenef = 0;
            // BankAccountId is set only when the value parses as an integer; a null or non-numeric
            // value leaves it at its default.
            if (int.TryParse(model["rachBenef"]?.ToString(), out rachBenef))
            {
                vm.BankAccountId = rachBenef;
            }

            return vm;
        }

        public List<DocumentTransaction> MapList(CPTransakcja transactionModels)
        {
            if (transactionModels is null) return null;

            var vms = new List<DocumentTransaction>();

            // A zero return ends the loop, so a record set with no rows gives an empty list rather
            // than null.
            var hMove = transactionModels.MoveFirst(1);
            while (hMove != 0)
            {
                // Map reads the current row, so it must run before MoveNext advances the cursor.
                vms.Add(Map(transactionModels));
                hMove = transactionModels.MoveNext();
            }

            return vms;
        }
    }
}
