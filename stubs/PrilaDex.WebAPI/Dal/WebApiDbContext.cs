// Stand-in for the server's EF Core context (Lorvomex.WebApi.Infrastructure, not available here): an EF Core 3.1
// context on PostgreSQL (Npgsql) that applies the mapping of every IWebApiDbContextModelCreating model it finds.
using System;
using System.Linq;
using Lorvomex.WebApi.Infrastructure.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace Lorvomex.WebApi.Infrastructure.Interfaces
{
    public interface IWebApiDbContextModelCreating
    {
        void OnModelCreating(ModelBuilder modelBuilder);
    }
}

namespace Lorvomex.WebApi.Infrastructure.DbContextFactory
{
    public interface IDbContextFactory<out TContext> where TContext : DbContext
    {
        TContext CreateDbContext();
    }

    public class WebApiDbContextFactory : IDbContextFactory<WebApiDbContext>
    {
        private readonly string _connectionString;

        public WebApiDbContextFactory(string connectionString)
        {
            _connectionString = connectionString;
        }

        public WebApiDbContext CreateDbContext()
        {
            return new WebApiDbContext(new DbContextOptionsBuilder<WebApiDbContext>().UseNpgsql(_connectionString).Options);
        }
    }
}

namespace Lorvomex.WebApi.Infrastructure
{
    public class WebApiDbContext : DbContext
    {
        public WebApiDbContext(DbContextOptions<WebApiDbContext> options) : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            var models = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => typeof(IWebApiDbContextModelCreating).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
            foreach (var model in models)
            {
                ((IWebApiDbContextModelCreating)Activator.CreateInstance(model)).OnModelCreating(modelBuilder);
            }
        }
    }
}
