// Stand-in for the PrilaDex WebAPI server's base data adapter (PrilaDex.WebAPI.DAL.Adapters, not available here):
// runs a procedure through ISQLHelper and fills models from the result columns by property name.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using PrilaDex.WebAPI.DAL.Attributes;
using PrilaDex.WebAPI.DAL.Interfaces;
using Unity;

namespace PrilaDex.WebAPI.DAL.Adapters
{
    public abstract class BaseReadOnlyDataAdapter<T> where T : class, IReadModel, new()
    {
        protected BaseReadOnlyDataAdapter(IUnityContainer unityContainer, ISQLHelper sqlHelper)
        {
            UnityContainer = unityContainer;
            SQLHelper = sqlHelper;
            ClassDefinition = typeof(T).GetCustomAttribute<ClassDefinitionAttribute>() ?? new ClassDefinitionAttribute { TableName = typeof(T).Name };
        }

        protected IUnityContainer UnityContainer { get; }

        protected ISQLHelper SQLHelper { get; }

        protected ClassDefinitionAttribute ClassDefinition { get; }

        public virtual T GetObject(int oid)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Oid", SqlDbType.Int) { Value = oid } };
            return GetObject<T>(ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveByOid", parameters);
        }

        public virtual List<T> GetList()
        {
            return GetList<T>(ClassDefinition.Schema + ".essp_" + ClassDefinition.TableName + "_RetrieveAll", new List<SqlParameter>());
        }

        protected TModel GetObject<TModel>(string procedureName, List<SqlParameter> parameters) where TModel : new()
        {
            return GetList<TModel>(procedureName, parameters).FirstOrDefault();
        }

        protected List<TModel> GetList<TModel>(string procedureName, List<SqlParameter> parameters) where TModel : new()
        {
            using (var dataSet = SQLHelper.GetDataSet(procedureName, "A", parameters))
            {
                return dataSet.Tables["A"].Rows.Cast<DataRow>().Select(CreateAndLoad<TModel>).ToList();
            }
        }

        protected TModel CreateAndLoad<TModel>(DataRow row) where TModel : new()
        {
            var model = new TModel();
            foreach (DataColumn column in row.Table.Columns)
            {
                var property = typeof(TModel).GetProperty(column.ColumnName,
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null || !property.CanWrite || row[column] is DBNull)
                {
                    continue;
                }
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                var value = row[column];
                property.SetValue(model, type.IsEnum ? Enum.ToObject(type, Convert.ToInt32(value))
                    : type == typeof(Guid) ? value : Convert.ChangeType(value, type));
            }
            return model;
        }
    }
}
