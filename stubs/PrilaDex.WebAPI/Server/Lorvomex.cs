// Stand-in for the Lorvomex server libraries (not available here; Lorvomex.WebApi.Infrastructure.DbContextFactory and the EF context are in ../Dal): only what the module uses.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AutoMapper;
using Lorvomex.WebAPI.FK.Configurator.DataTransfer;
using PrilaDex.WebAPI.DAL.Interfaces;
using PrilaDex.WebAPI.Interface.Enums.FKConfigurator;
using Unity;

namespace Lorvomex.WebApi.Infrastructure
{
    public static class UnityContainerExtensions
    {
        /// <summary>Registers the profile as a named AutoMapper.Profile, so the host builds IMapper from container.ResolveAll&lt;Profile&gt;().</summary>
        public static IUnityContainer RegisterAutoMapperProfile<T>(this IUnityContainer container) where T : Profile
        {
            return container.RegisterType<Profile, T>(typeof(T).FullName);
        }
    }
}

namespace Lorvomex.WebApi.Domain.Interfaces
{
    /// <summary>A validation that reports errors by throwing.</summary>
    public interface IValidationThatThrowsException<T>
    {
        void Validate(T item);
    }
}

namespace Lorvomex.WebAPI.FK.Configurator.DataTransfer
{
    /// <summary>An additional dictionary of the FK configurator.</summary>
    public class AdditionalDictionaryElement
    {
        public string Code { get; set; }

        public DictionaryWorkMode DictionaryWorkMode { get; set; }
    }
}

namespace Lorvomex.WebAPI.FK.Configurator.Utils
{
    /// <summary>Reads the FK configurator's settings.</summary>
    public class Repository
    {
        private readonly ISQLHelper _sqlHelper;

        public Repository([Dependency("FKF")] ISQLHelper sqlHelper)
        {
            _sqlHelper = sqlHelper;
        }

        /// <summary>The additional dictionaries (#A01..#A20) configured in the FK settings, with their work modes.</summary>
        public List<AdditionalDictionaryElement> RetrieveAdditionalDictionaryElements()
        {
            using (var dataSet = _sqlHelper.GetDataSet("dbo.essp_WS_FkAdditionalDictionaryElements_RetrieveAll", "A", new List<SqlParameter>()))
            {
                return dataSet.Tables["A"].Rows.Cast<DataRow>().Select(row => new AdditionalDictionaryElement
                {
                    Code = (string)row["Code"],
                    DictionaryWorkMode = (DictionaryWorkMode)Convert.ToInt32(row["DictionaryWorkMode"])
                }).ToList();
            }
        }
    }
}
