// Stand-in for the PrilaDex WebAPI server's start-up (not available here): builds the Unity container with what the
// server hands every module, asks the FK documents module for its licence (GetLicence()) and only when it answers yes
// loads it through ApiModuleDescription.Configure(), sets up Web API with the versioned routes
// api/v{version}/{ControllerName}/{template}, and serves it through HttpListener.
// The tests use Configure() too, so they run the module as the program joins it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dependencies;
using System.Web.Http.Dispatcher;
using System.Web.Http.Routing;
using Asp.Versioning;
using AutoMapper;
using Lorvomex.WebApi.Infrastructure;
using Lorvomex.WebApi.Infrastructure.DbContextFactory;
using MediatR;
using Microsoft.Extensions.Logging;
using PrilaDex.WebAPI.Base.Interfaces;
using PrilaDex.WebAPI.DAL;
using PrilaDex.WebAPI.DAL.Interfaces;
using PrilaDex.WebAPI.ITGConnection.Interfaces;
using PrilaDex.WebAPI.ITGConnection.Objects;
using PrilaDex.WebAPI.Module.FKF.Common.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Common.Interfaces.Mappers;
using PrilaDex.WebAPI.Module.FKF.Common.Mappers;
using PrilaDex.WebAPI.Module.FKF.Common.Services;
using PrilaDex.WebAPI.Module.FKF.Documents;
using PrilaDex.WebAPI.Services;
using Unity;
using Unity.Lifetime;

namespace PrilaDex.WebAPI.Host
{
    public static class HostSetup
    {
        public static string Setting(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        public static string ConnectionString =>
            Setting("FKDOCS_CONNECTION", "Host=127.0.0.1;Port=5432;Database=fkdocs;Username=fkdocs;Password=fkdocs");

        public static HttpConfiguration Configure()
        {
            var container = new UnityContainer();
            container.RegisterInstance<ILogger>(new ConsoleLogger());
            container.RegisterFactory<IConnectionContainer>(c => new ConnectionContainer(ConnectionString), new HierarchicalLifetimeManager());
            container.RegisterType<ISQLHelper, SQLHelper>("FKF", new HierarchicalLifetimeManager());
            container.RegisterInstance<IDbContextFactory<WebApiDbContext>>(new WebApiDbContextFactory(ConnectionString));
            container.RegisterSingleton<IItgConnectionPool, ItgConnectionPool>();
            container.RegisterType<ILogService, ConsoleLogService>();
            container.RegisterType<IMessageBus, ConsoleMessageBus>();
            container.RegisterType<ISessionFactory, SessionFactory>();
            container.RegisterType<ICommonService, CommonService>();
            container.RegisterType<IMarkerMapper, MarkerMapper>();

            var module = new ApiModuleDescription(container);
            if (!module.GetLicence())
            {
                throw new InvalidOperationException("The module \"" + module.ModuleName + "\" has no licence: it is not loaded.");
            }
            module.Configure();

            container.RegisterFactory<IMapper>(c => new MapperConfiguration(cfg => cfg.AddProfiles(c.ResolveAll<Profile>())).CreateMapper(),
                new SingletonLifetimeManager());
            container.RegisterFactory<IMediator>(c => new Mediator(new UnityResolver(c)));

            var config = new HttpConfiguration { DependencyResolver = new UnityResolver(container) };
            config.MessageHandlers.Add(new RequestScopeHandler());
            config.Services.Replace(typeof(IHttpControllerSelector), new ControllerSelector(config));
            config.MapHttpAttributeRoutes(new VersionedRouteProvider());
            config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{id}", new { id = RouteParameter.Optional });
            config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Always;
            config.EnsureInitialized();
            return config;
        }

        public static IDisposable Serve(string prefix)
        {
            var invoker = new HttpMessageInvoker(new HttpServer(Configure()));
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    _ = Task.Run(() => Answer(context, invoker));
                }
            });
            return listener;
        }

        private static async Task Answer(HttpListenerContext context, HttpMessageInvoker invoker)
        {
            try
            {
                using (var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url))
                {
                    if (context.Request.HasEntityBody)
                    {
                        request.Content = new StreamContent(context.Request.InputStream);
                    }
                    foreach (string name in context.Request.Headers)
                    {
                        var values = context.Request.Headers.GetValues(name);
                        if (!request.Headers.TryAddWithoutValidation(name, values))
                        {
                            request.Content?.Headers.TryAddWithoutValidation(name, values);
                        }
                    }
                    var response = await invoker.SendAsync(request, CancellationToken.None);
                    context.Response.StatusCode = (int)response.StatusCode;
                    foreach (var header in response.Headers.Where(h => h.Key != "Transfer-Encoding"))
                    {
                        context.Response.AddHeader(header.Key, string.Join(",", header.Value));
                    }
                    var body = response.Content == null ? new byte[0] : await response.Content.ReadAsByteArrayAsync();
                    context.Response.ContentType = response.Content?.Headers.ContentType?.ToString();
                    context.Response.ContentLength64 = body.Length;
                    await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                }
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
                context.Response.StatusCode = 500;
            }
            finally
            {
                context.Response.Close();
            }
        }

        /// <summary>
        /// Lists every controller for the attribute routes: the default list drops names that differ only by case
        /// (FKDocumentsIssueController at 2025.x and FkDocumentsIssueController at 2026.0).
        /// </summary>
        private class ControllerSelector : DefaultHttpControllerSelector
        {
            private readonly HttpConfiguration _config;

            public ControllerSelector(HttpConfiguration config) : base(config)
            {
                _config = config;
            }

            /// <summary>
            /// Unlike DefaultHttpControllerSelector, which keys its map by controller name (the
            /// type name without the Controller suffix) compared case-insensitively, this map is
            /// keyed by each type's full name.
            /// </summary>
            public override IDictionary<string, HttpControllerDescriptor> GetControllerMapping() =>
                _config.Services.GetHttpControllerTypeResolver().GetControllerTypes(_config.Services.GetAssembliesResolver())
                    .ToDictionary(t => t.FullName, t => new HttpControllerDescriptor(_config, t.Name, t));
        }

        /// <summary>Serves each action marked WebApiRoute at api/v{version}/{ControllerName}/{template} for each version of its class.</summary>
        private class VersionedRouteProvider : DefaultDirectRouteProvider
        {
            /// <summary>
            /// DefaultDirectRouteProvider reads RoutePrefix attributes here. This override returns
            /// null, so any RoutePrefix on a controller is ignored.
            /// </summary>
            protected override string GetRoutePrefix(HttpControllerDescriptor controllerDescriptor) => null;

            /// <summary>
            /// Returns no factories, so Route attributes placed on a controller class are ignored,
            /// unlike in DefaultDirectRouteProvider.
            /// </summary>
            protected override IReadOnlyList<IDirectRouteFactory> GetControllerRouteFactories(HttpControllerDescriptor controllerDescriptor) =>
                new IDirectRouteFactory[0];

            /// <summary>
            /// Replaces the default reading of route attributes on actions: only WebApiRoute
            /// templates are used, so a plain Route attribute on an action produces no route.
            /// </summary>
            protected override IReadOnlyList<IDirectRouteFactory> GetActionRouteFactories(HttpActionDescriptor actionDescriptor)
            {
                var controller = actionDescriptor.ControllerDescriptor.ControllerType;
                var name = Attribute<string>(controller.GetCustomAttributes(true), "ControllerNameAttribute", "Name").First();
                var templates = Attribute<string>(((ReflectedHttpActionDescriptor)actionDescriptor).MethodInfo.GetCustomAttributes(true),
                    "WebApiRouteAttribute", "Template").Distinct();
                var versions = controller.GetCustomAttributes(typeof(ApiVersionAttribute), false).Cast<ApiVersionAttribute>().SelectMany(a => a.Versions);
                return templates.SelectMany(template => versions.Select(version =>
                    new RouteAttribute(string.Join("/", new[] { "api", "v" + version, name, template }.Where(p => !string.IsNullOrEmpty(p))))))
                    .ToList();
            }

            private static IEnumerable<T> Attribute<T>(object[] attributes, string typeName, string property) =>
                attributes.Where(a => a.GetType().Name == typeName).Select(a => (T)a.GetType().GetProperty(property).GetValue(a));
        }

        /// <summary>Ends each request's scope (child container, its connection and transaction) when the answer is ready.</summary>
        private class RequestScopeHandler : DelegatingHandler
        {
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                try
                {
                    return await base.SendAsync(request, cancellationToken);
                }
                finally
                {
                    request.DisposeRequestResources();
                }
            }
        }

        /// <summary>Controllers, their services and MediatR's handlers come from Unity; one child container a request.</summary>
        private class UnityResolver : IDependencyResolver, IServiceProvider
        {
            private readonly IUnityContainer _container;

            public UnityResolver(IUnityContainer container)
            {
                _container = container;
            }

            public object GetService(Type serviceType)
            {
                if ((serviceType.IsInterface || serviceType.IsAbstract) && !_container.IsRegistered(serviceType)
                    && !(serviceType.IsGenericType && serviceType.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
                {
                    return null;
                }
                return _container.Resolve(serviceType);
            }

            public IEnumerable<object> GetServices(Type serviceType) => _container.ResolveAll(serviceType);

            public IDependencyScope BeginScope() => new UnityResolver(_container.CreateChildContainer());

            public void Dispose() => _container.Dispose();
        }

        private class ConsoleLogger : ILogger
        {
            public IDisposable BeginScope<TState>(TState state) => null;

            public bool IsEnabled(LogLevel logLevel) => true;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) =>
                Console.Error.WriteLine(logLevel + ": " + formatter(state, exception));
        }
    }
}
