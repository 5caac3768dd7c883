// Stand-in for the PrilaDex WebAPI server's DAL (PrilaDex.WebAPI.DAL, not available here): only what the module uses.
using System;

namespace PrilaDex.WebAPI.DAL
{
    /// <summary>Model odczytywany przez adapter danych.</summary>
    public interface IReadModel
    {
    }
}

namespace PrilaDex.WebAPI.DAL.Attributes
{
    /// <summary>Schemat i tabela, od których adapter tworzy nazwy procedur (schema.essp_TableName_...).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ClassDefinitionAttribute : Attribute
    {
        public string Schema { get; set; } = "dbo";
        public string TableName { get; set; }
    }
}

namespace PrilaDex.WebAPI.DAL.SQLCreator.Interfaces
{
    /// <summary>Moduł z własnymi skryptami SQL (serwer aktualizuje nimi bazę; tu schemat ładuje stubs/sql).</summary>
    public interface ISQLModule
    {
    }

    public interface ISQLCreator
    {
    }

    public enum enumSQLModuleType
    {
        Api
    }
}
