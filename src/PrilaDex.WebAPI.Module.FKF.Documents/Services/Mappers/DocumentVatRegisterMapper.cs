/*
 * Turns a VAT register interchange record into DocumentVatRegister view models by reading its
 * columns through string keys. Map converts only the row the record currently points at. MapList
 * rewinds that same record, maps it row by row and advances it, so the list depends on the cursor
 * position the two methods share.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services.Mappers
{
    /// <summary>
    /// Document VAT register mapper class
    /// </summary>
    public class DocumentVatRegisterMapper : IDocumentVatRegisterMapper
    {
        /// <summary>
        /// Map VAT register interchange model to VAT register view model
        /// </summary>
        /// <param name="model">VAT register interchange model</param>
        /// <returns>VAT register view model</returns>
        public DocumentVatRegister Map(CRejestrVAT model)
        {
            // A missing record gives null rather than an empty view model.
            if (model == null)
                return null;

            // Stawka values -1, -2 and -3 become the codes "ZW", "NP" and "BP", and any other
            // value becomes its decimal text, so 23 gives "23". A marker that does not parse as an
            // integer becomes 0. JPK_V7 is split on commas, each part is trimmed and OR-ed into
            // the flags, and parts that fail to parse are skipped. Because enum parsing also
            // accepts numbers, "1, 4" gives 5. Blank text gives 0.
            var result = new DocumentVatRegister()
            {
                Id = model["id"],
                DefinitionId = model["def"],
                Period = model["okres"],
                PeriodType = (enumVatRegisterPeriodType)model["Oczek"],
                Type = (enumVatRegisterTypeABCD)model["typabc"],
                Service = Convert.ToBoolean(model["usluga"]),
                UE = Convert.ToBoolean(model["ue"]),
                Chargable = Convert.ToBoolean(model["nienaliczany"]),
                DocumentDate = model["datadok"],                
                ReceiptDate = model["dataWS"],                
                SplitNo = model["pozNum"],
                ContractorPosition = model["kontrahent"],
                VatRate = Convert.ToDecimal(model["stawka"]) == -1
                    ? "ZW"
                    : Convert.ToDecimal(model["stawka"]) == -2
                        ? "NP"
                        : Convert.ToDecimal(model["stawka"]) == -3
                            ? "BP"
                            : Convert.ToString(Convert.ToDecimal(model["stawka"])),
                GrossValue = Convert.ToDecimal(model["bruttoWaluta"]),
                GrossValuePLN = Convert.ToDecimal(model["brutto"]),
                NetValue = Convert.ToDecimal(model["nettoWaluta"]),
                NetValuePLN = Convert.ToDecimal(model["netto"]),
                VatValue = Convert.ToDecimal(model["vatWaluta"]),
                VatValuePLN = Convert.ToDecimal(model["vat"]),
                ToPay = Convert.ToDecimal(model["dozaplaty"]),
                Marker = int.TryParse(model["znacznik"], out int marker) ? marker : 0,
                JPK_V7ProductGroups = string.IsNullOrWhiteSpace(model["JPK_V7"])
                    ? 0
                    : ((string)model["JPK_V7"]).Split(',')
                        .Aggregate((enumJPK_V7ProductGroup)0,
                            (max, v) => enumJPK_V7ProductGroup.TryParse(v.Trim(' '), out enumJPK_V7ProductGroup value) ? max | value : max),
                CorrectionNumber = model["numerKor"],
                CorrectionDate = model["dataKor"],
            };

            return result;
        }

        /// <summary>
        /// Map list of VAT register interchange models to list of VAT register view models
        /// </summary>
        /// <param name="vatRegisterModels">List of VAT register interchange models</param>
        /// <returns>List of VAT register view models</returns>
        public List<DocumentVatRegister> MapList(CRejestrVAT vatRegisterModels)
        {
            if (vatRegisterModels == null)
                return null;

            var result = new List<DocumentVatRegister>();

            // Rewinds first, so rows before the cursor's current position are not skipped.
            vatRegisterModels.MoveFirst();
            // Loops while EOF is 0, so a record with no rows yields an empty list rather than
            // null.
            while (vatRegisterModels.EOF == 0)
            {
                // Map reads whichever row the cursor is on, creating a new view model each time.
                result.Add(Map(vatRegisterModels));
                // Without this step EOF never changes and the loop does not end.
                vatRegisterModels.MoveNext();
            }

            // The cursor is left past the last row.
            return result;
        }
    }
}
