/*
 * Declares document type lookup within a year, either a single type by code or all types.
 */
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using System.Collections.Generic;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces
{
    public interface IDocumentTypeRepository
    {
        DocumentType GetByCodeAndYear(string code, int yearId);

        IEnumerable<DocumentType> GetAllByYear(int yearId);
    }
}
