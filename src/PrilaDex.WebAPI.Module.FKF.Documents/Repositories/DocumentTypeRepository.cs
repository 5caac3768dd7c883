/*
 * Reads document types from the web API database context, filtered by year, and maps the database
 * rows to DocumentType view models with AutoMapper. Each call creates and disposes its own
 * context.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;
using Lorvomex.WebApi.Infrastructure.DbContextFactory;
using Lorvomex.WebApi.Infrastructure;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Repositories
{
    public class DocumentTypeRepository : IDocumentTypeRepository
    {
        private IMapper _mapper;
        private IDbContextFactory<WebApiDbContext> _contextFactory;
        public DocumentTypeRepository(IMapper mapper, IDbContextFactory<WebApiDbContext> contextFactory)
        {
            _mapper = mapper;
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// A null or whitespace code returns null without touching the database. Otherwise it
        /// returns the first row matching both the code and the year, or null when none matches.
        /// </summary>
        public DocumentType GetByCodeAndYear(string code, int yearId)
        {
            if (string.IsNullOrWhiteSpace(code))
            {
                return null;
            }
            using (WebApiDbContext context = _contextFactory.CreateDbContext())
            {
                DocumentTypeModel dbModel = context.Set<DocumentTypeModel>().FirstOrDefault(m => m.Code == code && m.YearOid == yearId);
                if (dbModel == null)
                {
                    return null;
                }

                return _mapper.Map<DocumentType>(dbModel);
            }
        }

        public IEnumerable<DocumentType> GetAllByYear(int yearId)
        {
            using (WebApiDbContext context = _contextFactory.CreateDbContext())
            {
                // ToList loads the rows while the context is still open, so mapping runs on data
                // already in memory. A year with no types yields an empty mapped sequence.
                List<DocumentTypeModel> dbDocuments = context.Set<DocumentTypeModel>().Where(m => m.YearOid == yearId).ToList();

                return _mapper.Map<IEnumerable<DocumentType>>(dbDocuments);
            }
        }
    }
}
