using System.Data.Entity.Core.Objects;

namespace Cynerix.iM2.BL
{
    /// <summary>
    /// Collects new entities in the ObjectContext (Orm) until it saves them.
    /// </summary>
    public class UnitOfWork
    {
        public UnitOfWork(ObjectContext orm)
        {
            Orm = orm;
        }

        public object Orm { get; }

        public void Add(object entity, string entitySetName)
        {
            ((ObjectContext)Orm).AddObject(entitySetName, entity);
        }
    }
}
