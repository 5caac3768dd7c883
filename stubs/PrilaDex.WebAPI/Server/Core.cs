// Stand-in for the PrilaDex WebAPI server's PrilaDex.WebAPI.Core (not available here): only what the module uses.
using System;
using System.Data.SqlTypes;
using System.Linq;
using System.Net;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using System.Web.Http.Results;
using FluentResults;
using PrilaDex.WebAPI.Base.Objects;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;

namespace PrilaDex.WebAPI.Core.Base
{
    /// <summary>Base controller with the answers the modules use.</summary>
    public abstract class AdvancedApiController : ApiController
    {
        protected string ToString(ModelStateDictionary modelState)
        {
            return modelState == null
                ? string.Empty
                : string.Join(Environment.NewLine, modelState.SelectMany(s => s.Value.Errors.Select(e => $"{s.Key}: {e.ErrorMessage ?? e.Exception?.Message}")));
        }

        /// <summary>400 with the message and the model state.</summary>
        protected IHttpActionResult BadRequest(string message, ModelStateDictionary modelState)
        {
            var error = modelState == null ? new HttpError(message) : new HttpError(modelState, RequestContext.IncludeErrorDetail) { Message = message };
            return new NegotiatedContentResult<HttpError>(HttpStatusCode.BadRequest, error, this);
        }

        protected IHttpActionResult NotFound(string message)
        {
            return new NegotiatedContentResult<HttpError>(HttpStatusCode.NotFound, new HttpError(message), this);
        }

        protected IHttpActionResult Conflict(string message)
        {
            return new NegotiatedContentResult<HttpError>(HttpStatusCode.Conflict, new HttpError(message), this);
        }

        protected IHttpActionResult NoContent()
        {
            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>201 with the content and no Location.</summary>
        protected IHttpActionResult Created<T>(T content)
        {
            return new NegotiatedContentResult<T>(HttpStatusCode.Created, content, this);
        }

        /// <summary>Answers a MediatR command's result by the HttpHint its handler put into the result's metadata.</summary>
        protected IHttpActionResult GenerateResponseFromFluentResult<T>(Result<T> result, HttpHint hint)
        {
            if (result.IsSuccess)
            {
                return hint == HttpHint.Created ? Created(result.Value) : Ok(result.Value);
            }

            var error = result.Errors.FirstOrDefault();
            var message = error?.Message;
            var modelState = (error?.Reasons.OfType<ExceptionalError>().FirstOrDefault()?.Exception as ModelStateIsInvalidException)?.ModelState;

            switch (hint)
            {
                case HttpHint.DataValidation:
                    return BadRequest(message, modelState);
                case HttpHint.DataValidationFkSetting:
                    return Conflict(message);
                case HttpHint.Conflict:
                    // the handlers mark missing referenced data so; their controllers document these cases as 404
                    return NotFound(message);
                default:
                    return new NegotiatedContentResult<HttpError>(HttpStatusCode.InternalServerError, new HttpError(message), this);
            }
        }

        /// <summary>Link to the next page, or null on the last page.</summary>
        protected string GenerateNextPageLink(int totalItems, int limitPerPage, int pageNumber, int orderBy)
        {
            return (long)pageNumber * limitPerPage < totalItems ? PageLink(pageNumber + 1, limitPerPage, orderBy) : null;
        }

        /// <summary>Link to the previous page, or null on the first page.</summary>
        protected string GeneratePreviousPageLink(int limitPerPage, int pageNumber, int orderBy)
        {
            return pageNumber > 1 ? PageLink(pageNumber - 1, limitPerPage, orderBy) : null;
        }

        private string PageLink(int page, int size, int orderBy)
        {
            return $"{Request.RequestUri.GetLeftPart(UriPartial.Path)}?page={page}&size={size}&orderBy={orderBy}";
        }

        protected void ValidatePagination(int page, int size)
        {
            if (page < 1)
            {
                throw new InvalidParameterValueException(nameof(page), "Numer strony musi być większy od zera.");
            }

            if (size < 1)
            {
                throw new InvalidParameterValueException(nameof(size), "Rozmiar strony musi być większy od zera.");
            }
        }

        /// <summary>Fills a missing end of the range with the bounds of SQL Server's datetime; a date beyond them or a reversed range throws.</summary>
        protected (DateTime DateFrom, DateTime DateTo) ValidateDateRange(DateTime? dateFrom, DateTime? dateTo)
        {
            var from = dateFrom ?? SqlDateTime.MinValue.Value;
            var to = dateTo ?? SqlDateTime.MaxValue.Value;

            if (from < SqlDateTime.MinValue.Value || from > SqlDateTime.MaxValue.Value)
            {
                throw new ArgumentOutOfRangeException(nameof(dateFrom), from, "Data spoza obsługiwanego zakresu.");
            }

            if (to < SqlDateTime.MinValue.Value || to > SqlDateTime.MaxValue.Value)
            {
                throw new ArgumentOutOfRangeException(nameof(dateTo), to, "Data spoza obsługiwanego zakresu.");
            }

            if (from > to)
            {
                throw new InvalidDateRangeException(from, to);
            }

            return (from, to);
        }
    }

    /// <summary>Base service that collects validation errors in ModelState.</summary>
    public abstract class FKValidationService
    {
        protected ModelStateDictionary ModelState { get; } = new ModelStateDictionary();

        protected void NotFound(string key)
        {
            ModelState.AddModelError(key, $"Nie odnaleziono obiektu wskazanego w polu [{key}].");
        }

        protected void CustomError(string key, string message)
        {
            ModelState.AddModelError(key, message);
        }

        /// <summary>ModelState key of a nested field, e.g. Records[0].Features[1].</summary>
        protected string FullKey(params string[] keys)
        {
            return string.Join(".", keys);
        }

        /// <summary>Passes the value to the setter unless it is null.</summary>
        protected void SetValue<T>(Action<T> setter, T value) where T : class
        {
            if (value != null)
            {
                setter(value);
            }
        }

        /// <summary>Passes the value to the setter unless it is null.</summary>
        protected void SetValue<T>(Action<T?> setter, T? value) where T : struct
        {
            if (value.HasValue)
            {
                setter(value);
            }
        }

        protected void ExceptionError(Exception exception)
        {
            ModelState.AddModelError(exception.GetType().Name, exception.Message);
        }

        /// <summary>Runs an FK engine call; a result other than 1 or an exception goes into ModelState.</summary>
        protected int ValidateSync<T>(Func<T, int> method, T argument)
        {
            try
            {
                var result = method(argument);
                if (result != 1)
                {
                    CustomError(method.Method.Name, $"Operacja FK zakończona kodem [{result}].");
                }

                return result;
            }
            catch (Exception exception)
            {
                ExceptionError(exception);
                return -1;
            }
        }
    }
}

namespace PrilaDex.WebAPI.Core.Exceptions
{
    public class ModelStateIsInvalidException : Exception
    {
        public ModelStateIsInvalidException(ModelStateDictionary modelState)
            : base("Model jest niepoprawny.")
        {
            ModelState = modelState;
        }

        public ModelStateDictionary ModelState { get; }
    }

    public class InvalidParameterValueException : Exception
    {
        public InvalidParameterValueException(string parameterName, string message)
            : base($"Nieprawidłowa wartość parametru [{parameterName}]. {message}")
        {
        }
    }

    public class UserMustBeLoggedException : Exception
    {
        public UserMustBeLoggedException()
            : base("Użytkownik musi być zalogowany.")
        {
        }
    }
}

namespace PrilaDex.WebAPI.Core.Interfaces
{
    /// <summary>A module the server loads.</summary>
    public interface IApiModule
    {
        string ModuleName { get; }

        Version ModuleVersion { get; }

        void Configure();

        bool GetLicence();
    }
}

namespace PrilaDex.WebAPI.Core.Extensions
{
    public static class ResultExtensions
    {
        /// <summary>The "HttpHint" metadata of the result's reasons; a result without one is Created when successful, else ServerError.</summary>
        public static HttpHint GetHttpHint(this IResultBase result)
        {
            var hint = result.Reasons.SelectMany(r => r.Metadata).FirstOrDefault(m => m.Key == "HttpHint").Value;

            return hint is HttpHint httpHint ? httpHint : result.IsSuccess ? HttpHint.Created : HttpHint.ServerError;
        }
    }
}
