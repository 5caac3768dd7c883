/*
 * Declares saving and validating a document issue payload of a reference type T.
 */
using System.Collections.Generic;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Module.FKF.Common.Helpers;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1
{
    /// <summary>
    /// The in modifier makes T contravariant, so a service for a base type can stand in for derived
    /// types.
    /// </summary>
    public interface IDocumentIssueService<in T> where T : class
    {
        DocumentIdentifier Save(T documentIssue);
        IEnumerable<DocumentMessage> Validate(T documentIssue);
    }
}
