// Stand-in for the FK common module PrilaDex.WebAPI.Module.FKF.Common (not available here; its DataAdapters are in ../Dal): only what the module uses.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Filters;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.DAL.Interfaces;
using PrilaDex.WebAPI.Interface.FKF.Common.ViewModels;
using PrilaDex.WebAPI.Module.FKF.Common.Exceptions;
using PrilaDex.WebAPI.Module.FKF.Common.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Common.Interfaces.Mappers;
using PrilaDex.WebAPI.Module.FKF.Common.Models;
using Unity;

namespace PrilaDex.WebAPI.Module.FKF.Common.Exceptions
{
    public class DocumentNotFoundException : Exception
    {
        public DocumentNotFoundException(int documentId, int yearId)
            : base($"Nie odnaleziono dokumentu o identyfikatorze [{documentId}] w roku [{yearId}].")
        {
        }
    }

    public class YearNotFoundException : Exception
    {
        public YearNotFoundException(int yearId)
            : base($"Nie odnaleziono roku o identyfikatorze [{yearId}].")
        {
        }
    }

    public class ContractorNotFoundException : Exception
    {
        public ContractorNotFoundException()
            : base("Nie odnaleziono kontrahenta.")
        {
        }

        public ContractorNotFoundException(int? contractorPosition, bool byPosition)
            : base(byPosition
                ? $"Nie odnaleziono kontrahenta o pozycji [{contractorPosition}]."
                : $"Nie odnaleziono kontrahenta o identyfikatorze [{contractorPosition}].")
        {
        }
    }

    public class BankAccountForPositionNotFoundException : Exception
    {
        public BankAccountForPositionNotFoundException(int bankAccountId, int contractorPosition)
            : base($"Nie odnaleziono rachunku bankowego o identyfikatorze [{bankAccountId}] dla kontrahenta o pozycji [{contractorPosition}].")
        {
        }
    }

    public class InvalidDateRangeException : Exception
    {
        public InvalidDateRangeException(DateTime dateFrom, DateTime dateTo)
            : base($"Data początkowa [{dateFrom:yyyy-MM-dd}] jest późniejsza niż data końcowa [{dateTo:yyyy-MM-dd}].")
        {
        }
    }

    /// <summary>Answers the FK common exceptions: missing data 404, invalid range 400, invalid model 400 with the model state.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class FkfCommonExceptionFilterAttribute : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            var request = actionExecutedContext.Request;
            switch (actionExecutedContext.Exception)
            {
                case DocumentNotFoundException _:
                case YearNotFoundException _:
                case ContractorNotFoundException _:
                case BankAccountForPositionNotFoundException _:
                    actionExecutedContext.Response = request.CreateErrorResponse(HttpStatusCode.NotFound, actionExecutedContext.Exception.Message);
                    break;
                case InvalidDateRangeException _:
                    actionExecutedContext.Response = request.CreateErrorResponse(HttpStatusCode.BadRequest, actionExecutedContext.Exception.Message);
                    break;
                case ModelStateIsInvalidException exception:
                    var error = new HttpError(exception.ModelState, request.ShouldIncludeErrorDetail()) { Message = exception.Message };
                    actionExecutedContext.Response = request.CreateErrorResponse(HttpStatusCode.BadRequest, error);
                    break;
            }
        }
    }
}

namespace PrilaDex.WebAPI.Module.FKF.Common.Helpers
{
    /// <summary>An FK document's id in its fiscal year.</summary>
    public class DocumentIdentifier
    {
        public DocumentIdentifier(int id, int yearId)
        {
            Id = id;
            YearId = yearId;
        }

        public int Id { get; }

        public int YearId { get; }
    }
}

namespace PrilaDex.WebAPI.Module.FKF.Common.Models
{
    /// <summary>An FK marker as read from the database.</summary>
    public class MarkerModel
    {
        public int Oid { get; set; }

        public string Name { get; set; }
    }
}

namespace PrilaDex.WebAPI.Module.FKF.Common.Interfaces
{
    public interface ICommonService
    {
        /// <summary>The fiscal year that covers the date.</summary>
        Year GetYear(DateTime issueDate);
    }
}

namespace PrilaDex.WebAPI.Module.FKF.Common.Interfaces.Mappers
{
    public interface IMarkerMapper
    {
        List<Marker> Map(List<MarkerModel> models);
    }
}

namespace PrilaDex.WebAPI.Module.FKF.Common.Mappers
{
    public class MarkerMapper : IMarkerMapper
    {
        public List<Marker> Map(List<MarkerModel> models)
        {
            return models?.Select(m => new Marker { Id = m.Oid, Name = m.Name }).ToList();
        }
    }
}

namespace PrilaDex.WebAPI.Module.FKF.Common.Services
{
    public class CommonService : ICommonService
    {
        private readonly ISQLHelper _sqlHelper;

        public CommonService([Dependency("FKF")] ISQLHelper sqlHelper)
        {
            _sqlHelper = sqlHelper;
        }

        /// <summary>The year whose DateFrom..DateTo covers the date; none: YearNotFoundException.</summary>
        public Year GetYear(DateTime issueDate)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Date", SqlDbType.Date) { Value = issueDate.Date } };
            using (var dataSet = _sqlHelper.GetDataSet("dbo.essp_WS_FKYears_RetrieveByDate", "A", parameters))
            {
                var row = dataSet.Tables["A"].Rows.Cast<DataRow>().FirstOrDefault();
                return row == null ? throw new YearNotFoundException(issueDate.Year) : new Year { Id = Convert.ToInt32(row["Id"]) };
            }
        }
    }
}
