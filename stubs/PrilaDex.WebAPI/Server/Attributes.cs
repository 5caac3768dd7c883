// Stand-in for the PrilaDex WebAPI server's attributes (PrilaDex.WebAPI.Attributes, PrilaDex.WebAPI.Interface.Attributes) and Swashbuckle's SwaggerResponseAttribute (not available here): only what the module uses.
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using PrilaDex.WebAPI.Base.Interfaces;

namespace PrilaDex.WebAPI.Attributes
{
    /// <summary>Sign-in stand-in: lets every request through.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AuthorizeSessionAttribute : AuthorizationFilterAttribute
    {
    }

    /// <summary>Logs an unhandled exception through the container's ILogService; Web API then answers 500.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ExceptionLogHandlingAttribute : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            var logService = actionExecutedContext.ActionContext.ControllerContext.Configuration?.DependencyResolver?.GetService(typeof(ILogService)) as ILogService;
            logService?.Error($"{actionExecutedContext.Request.RequestUri}{Environment.NewLine}{actionExecutedContext.Exception}");
        }
    }

    /// <summary>Answers 400 with the model state when the model is invalid or a body argument is missing.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ValidateModelStateAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            foreach (var argument in actionContext.ActionArguments.Where(a => a.Value == null))
            {
                actionContext.ModelState.AddModelError(argument.Key, $"Nie przekazano wartości parametru [{argument.Key}].");
            }

            if (!actionContext.ModelState.IsValid)
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, actionContext.ModelState);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ControllerNameAttribute : Attribute
    {
        public ControllerNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace PrilaDex.WebAPI.Interface.Attributes
{
    /// <summary>Route of an action below api/v{version}/{ControllerName}; the flags do not change it.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class WebApiRouteAttribute : Attribute
    {
        public WebApiRouteAttribute(string routeName = "", bool isScopedToApiController = false, bool includeControllerNameInRoute = false,
            bool includeWildcard = false)
        {
            Template = routeName ?? string.Empty;
        }

        public WebApiRouteAttribute(bool isScopedToApiController, bool includeControllerNameInRoute)
            : this(string.Empty, isScopedToApiController, includeControllerNameInRoute)
        {
        }

        public string Template { get; }
    }

    /// <summary>Polish name of an enum member.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumPolishName : DescriptionAttribute
    {
        public EnumPolishName(string name)
            : base(name)
        {
        }
    }
}

namespace Swashbuckle.Swagger.Annotations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class SwaggerResponseAttribute : Attribute
    {
        public SwaggerResponseAttribute(HttpStatusCode statusCode, string description = null)
        {
            Description = description;
        }

        public string Description { get; set; }

        public Type Type { get; set; }
    }
}
