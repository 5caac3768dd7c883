/*
 * Describes the FK documents module to the host by registering its mappers, services, validators,
 * AutoMapper profiles and a MediatR handler in a Unity container, and by exposing metadata for the
 * SQL module machinery. The constructor only stores the container. Nothing is registered until
 * Configure is called, so the host must call it before resolving any of these services. Configure
 * also registers this class itself as a named ISQLModule, which lets the SQL side resolve it
 * alongside other modules. ModuleVersion ties the reported version to DatabaseVersion.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Unity;
using PrilaDex.WebAPI.Core.Interfaces;
using Lorvomex.WebApi.Infrastructure;

namespace PrilaDex.WebAPI.Module.FKF.Documents
{
    public class ApiModuleDescription : IApiModule, DAL.SQLCreator.Interfaces.ISQLModule
    {
        /// <summary>
        /// Stored by the constructor and used only by Configure.
        /// </summary>
        private readonly IUnityContainer _unityContainer;

        #region Implementation of IApiModule
        public string ModuleName => "Moduł dokumentów FK";
        public Version ModuleVersion => new Version(Assembly.GetExecutingAssembly().GetName().Version.Major, Assembly.GetExecutingAssembly().GetName().Version.Minor, Assembly.GetExecutingAssembly().GetName().Version.Build, DatabaseVersion);
        #endregion

        public ApiModuleDescription(IUnityContainer unityContainer)
        {
            _unityContainer = unityContainer;
        }

        public void Configure()
        {
            // The name "FKF_Documents" keeps this registration apart from other ISQLModule
            // registrations. Resolving it builds a new ApiModuleDescription, so the container must
            // be able to supply an IUnityContainer.
            _unityContainer.RegisterType<DAL.SQLCreator.Interfaces.ISQLModule, ApiModuleDescription>("FKF_Documents");

            // The mappers are singletons: one instance is shared for the container's lifetime, so
            // any state a mapper holds is shared by every caller.
            _unityContainer.RegisterSingleton<Interfaces.Mappers.IDocumentMapper, Services.Mappers.DocumentMapper>();
            _unityContainer.RegisterSingleton<Interfaces.Mappers.IDocumentErrorMapper, Services.Mappers.DocumentErrorMapper>();
            _unityContainer.RegisterSingleton<Interfaces.Mappers.IDocumentRecordMapper, Services.Mappers.DocumentRecordMapper>();
            _unityContainer.RegisterSingleton<Interfaces.Mappers.IDocumentVatRegisterMapper, Services.Mappers.DocumentVatRegisterMapper>();

            _unityContainer.RegisterSingleton<Interfaces.Mappers.IDocumentSettlementMapper, Services.Mappers.DocumentSettlementMapper>();
            _unityContainer.RegisterSingleton<Interfaces.Mappers.IDocumentTransactionMapper, Services.Mappers.DocumentTransactionMapper>();

            _unityContainer.RegisterSingleton<Interfaces.Mappers.IDocumentRelationMapper, Services.Mappers.DocumentRelationMapper>();
            _unityContainer.RegisterSingleton<Interfaces.Mappers.IDocumentTypeMapper, Services.Mappers.DocumentTypeMapper>();
            _unityContainer.RegisterSingleton<Interfaces.Mappers.IDocumentVatRegisterCurrencyMapper, Services.Mappers.DocumentVatRegisterCurrencyMapper>();

            _unityContainer.RegisterSingleton<Interfaces.Mappers.IFeatureMapper, Services.Mappers.FeatureMapper>();
            _unityContainer.RegisterSingleton<Interfaces.Mappers.ITransactionDocumentMapper, Services.Mappers.TransactionDocumentMapper>();

            // RegisterType without a lifetime is transient in Unity, so each resolve gets a new
            // service instance.
            _unityContainer.RegisterType<Interfaces.IDocumentService, Services.DocumentService>();
            _unityContainer.RegisterType<Interfaces.IDocumentRdfService, Services.DocumentRdfService>();
            _unityContainer.RegisterType<Interfaces.IDocumentBusinessService, Services.DocumentBusinessService>();

            _unityContainer.RegisterType<Lorvomex.WebApi.Domain.Interfaces.IValidationThatThrowsException<Interface.FKF.Documents.ViewModels.Issue.Custom.DocumentIssue>, Services.DocumentIssueValidationService>();

            //V2026_1
            _unityContainer.RegisterType<Lorvomex.WebApi.Domain.Interfaces.IValidationThatThrowsException<BusinessModels.DocumentIssueBusinessModel>, Services.V2026_1.DocumentIssueValidationService>();
            _unityContainer.RegisterType<Interfaces.Mappers.IBusinessDocumentMapper, Services.Mappers.BusinessDocumentMapper>();

            // The same DocumentMapper class also serves the V2026_1 mapper interface.
            _unityContainer.RegisterSingleton<Interfaces.V2026_1.IDocumentMapper, Services.Mappers.DocumentMapper>();

            _unityContainer.RegisterType<Interfaces.V2026_1.IDocumentService, Services.ItgService.DocumentItgService>();
            _unityContainer.RegisterType<Interfaces.IDocumentTypeRepository, Repositories.DocumentTypeRepository>();


            //V2026_2
            _unityContainer.RegisterType<Interfaces.V2026_2.IBusinessDocumentMapper, Services.V2026_2.BusinessDocumentMapper>();
            // Each closed generic IDocumentIssueService is its own registration. The
            // business-model variant goes to the ITG service, and the three request types below
            // each get their own issue service.
            _unityContainer.RegisterType<Interfaces.V2026_1.IDocumentIssueService<BusinessModels.DocumentIssueBusinessModel>, Services.ItgService.DocumentIssueItgService>();

            _unityContainer.RegisterType<Interfaces.V2026_1.IDocumentIssueService<Interface.FKF.Documents.ViewModels.V2026_1.CustomDocumentIssueV2026_1Request>, Services.V2026_1.CustomDocumentIssueService>();
            _unityContainer.RegisterType<Interfaces.V2026_1.IDocumentIssueService<Interface.FKF.Documents.ViewModels.V2026_1.SaleDocumentIssueV2026_1Request>, Services.V2026_1.SaleDocumentIssueService>();
            _unityContainer.RegisterType<Interfaces.V2026_1.IDocumentIssueService<Interface.FKF.Documents.ViewModels.V2026_1.PurchaseDocumentIssueV2026_1Request>, Services.V2026_1.PurchaseDocumentIssueService>();

            _unityContainer.RegisterType<Interfaces.IDocumentBusinessMappingContextProvider, Services.DocumentBusinessMappingContextProvider>();

            // Profiles are added through the container extension so they reach the module's
            // AutoMapper configuration.
            _unityContainer.RegisterAutoMapperProfile<Documents.Profiles.V2026_1.DocumentV2Profile>();
            _unityContainer.RegisterAutoMapperProfile<Profiles.DocumentIssueBusinessModelProfile>();
            _unityContainer.RegisterAutoMapperProfile<Profiles.DocumentTypeProfile>();
            _unityContainer.RegisterAutoMapperProfile<Profiles.DocumentProfile>();

            // The handler is registered under its full closed IRequestHandler type, so MediatR,
            // when it resolves through this container, finds it for
            // AddNewBusinessDocumentCommandRequest. It returns a FluentResults Result wrapping the
            // V2026_1 response.
            _unityContainer.RegisterType<MediatR.IRequestHandler<Documents.CQRS.Commands.AddNew.BusinessDocument.AddNewBusinessDocumentCommandRequest, FluentResults.Result<Interface.FKF.Documents.ViewModels.V2026_1.DocumentV2026_1Response>>, Documents.CQRS.Commands.AddNew.BusinessDocument.AddNewBusinessDocumentCommandHandler>();
        }

        /// <summary>
        /// Always returns true, so this module is never switched off by licensing.
        /// </summary>
        public bool GetLicence()
        {
            return true;
        }

        #region Implementation of ISQLModule

        public string SQLFilesNamespace => "PrilaDex.WebAPI.Module.FKF.Documents.SQL";
        /// <summary>
        /// Parsed from a constant string, so each access returns an equal Guid.
        /// </summary>
        public Guid ModuleGuid => new Guid("E7758CE9-4FFB-4E80-868D-30EFCBB96974");
        public string ModuleDescription => "Moduł dokumentów FK";
        public Assembly Assembly => GetType().Assembly;
        /// <summary>
        /// Also becomes the revision number of ModuleVersion.
        /// </summary>
        public int DatabaseVersion => 11;
        public DAL.SQLCreator.Interfaces.enumSQLModuleType Type => DAL.SQLCreator.Interfaces.enumSQLModuleType.Api;
        /// <summary>
        /// Builds a new empty list on every read, so anything a caller adds is not seen by later
        /// reads.
        /// </summary>
        public List<DAL.SQLCreator.Interfaces.ISQLCreator> Creators => new List<DAL.SQLCreator.Interfaces.ISQLCreator>();

        #endregion
    }
}
