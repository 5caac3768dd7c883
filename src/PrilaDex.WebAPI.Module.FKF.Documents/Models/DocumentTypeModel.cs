/*
 * Maps document types onto the fk.def_dok table through Entity Framework Core. It also carries the
 * class definition used by the stored-procedure adapters.
 */
using Microsoft.EntityFrameworkCore;
using PrilaDex.WebAPI.DAL;
using PrilaDex.WebAPI.DAL.Attributes;
using Lorvomex.WebApi.Infrastructure.Interfaces;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Models
{
    [ClassDefinition(TableName = "WS_FKDocumentTypes")]
    public class DocumentTypeModel : IReadModel, IWebApiDbContextModelCreating
    {
        public int Oid { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int YearOid { get; set; }
        public int Character { get; set; }

        /// <summary>
        /// Column names differ from property names, so each column is mapped explicitly. YearOid
        /// and Character are smallint in the table but int on the model, so only values from -32768
        /// to 32767 fit when written back.
        /// </summary>
        public void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<DocumentTypeModel>()
                .ToTable("def_dok", "fk")
                .HasKey(e => e.Oid);
            modelBuilder.Entity<DocumentTypeModel>().Property(e => e.Oid).HasColumnName("id");
            modelBuilder.Entity<DocumentTypeModel>().Property(e => e.Code).HasColumnName("dSkrot");
            modelBuilder.Entity<DocumentTypeModel>().Property(e => e.Name).HasColumnName("dNazwa");
            modelBuilder.Entity<DocumentTypeModel>().Property(e => e.YearOid).HasColumnName("rokId").HasColumnType("smallint");
            modelBuilder.Entity<DocumentTypeModel>().Property(e => e.Character).HasColumnName("dWzor").HasColumnType("smallint");
        }
    }
}
