/*
 * Declares how a CRejestrVAT model becomes DocumentVatRegister view models, either one at a time
 * or as a list.
 */
using System.Collections.Generic;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers
{
    public interface IDocumentVatRegisterMapper
    {
        DocumentVatRegister Map(CRejestrVAT model);
        /// <summary>
        /// Takes a single CRejestrVAT, not a collection, yet returns a list.
        /// </summary>
        List<DocumentVatRegister> MapList(CRejestrVAT vatRegisterModels);
    }
}
