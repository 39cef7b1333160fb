using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;

namespace Cynerix.iM2.BL
{
    /// <summary>
    /// Queries and changes entities of one ObjectContext; new entities go through the unit of work,
    /// and the context's SaveChanges writes everything.
    /// </summary>
    public class Repository
    {
        public Repository(ObjectContext context)
        {
            Context = context;
            UoW = new UnitOfWork(context);
        }

        internal ObjectContext Context { get; }

        public UnitOfWork UoW { get; }

        public IQueryable<T> GetList<T>() where T : class
        {
            return Context.CreateObjectSet<T>();
        }

        /// <summary>
        /// Loads the given navigation paths along with the entities.
        /// </summary>
        public IQueryable<T> GetList<T>(List<string> includes) where T : class
        {
            return includes.Aggregate((ObjectQuery<T>)Context.CreateObjectSet<T>(), (query, path) => query.Include(path));
        }

        public void DeleteEntity(object entity)
        {
            Context.DeleteObject(entity);
        }

        public void UpdateEntity(object entity)
        {
            Context.ObjectStateManager.ChangeObjectState(entity, EntityState.Modified);
        }
    }
}
