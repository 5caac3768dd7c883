/*
 * Bundles what mapping a document needs: the year, document type, accounting scheme, contractor
 * position, optional verification feature and document character. Every property is get-only and
 * is set once, in the constructor.
 */
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Common.ViewModels;
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Models
{
    public class DocumentBusinessMappingContext
    {
        public Year Year { get; }
        public BusinessObjectDocumentTypeModel DocumentType { get; }
        public BusinessObjectAccountingSchemeModel AccountingScheme { get; }
        public int ContractorPosition { get; }
        public int? VerificationFeatureId { get; }
        public enumFKDocumentCharacter Character { get; }

        public DocumentBusinessMappingContext(
            Year year,
            BusinessObjectDocumentTypeModel documentType,
            BusinessObjectAccountingSchemeModel accountingScheme,
            int contractorPosition,
            int? verificationFeatureId,
            enumFKDocumentCharacter character)
        {
            // The three reference arguments are checked here, so a context can never hold a null
            // year, type or scheme. The rest are value types or nullable and pass through as
            // given.
            Year = year ?? throw new ArgumentNullException(nameof(year));
            DocumentType = documentType ?? throw new ArgumentNullException(nameof(documentType));
            AccountingScheme = accountingScheme ?? throw new ArgumentNullException(nameof(accountingScheme));
            ContractorPosition = contractorPosition;
            VerificationFeatureId = verificationFeatureId;
            Character = character;
        }
    }
}
