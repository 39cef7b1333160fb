using System.Configuration;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Linq;

namespace Cynerix.iM2.BL
{
    /// <summary>
    /// Base of the database facades for one entity container: the container name is also the name
    /// of its connection string in the application configuration.
    /// </summary>
    public class BaseFacade
    {
        private readonly string _entityName;
        private Repository _repository;

        public BaseFacade(string entityName)
        {
            _entityName = entityName;
        }

        /// <summary>
        /// Created on first use, on an ObjectContext for the container.
        /// </summary>
        protected Repository Repository =>
            _repository ?? (_repository = new Repository(new ObjectContext("name=" + _entityName) { DefaultContainerName = _entityName }));

        /// <summary>
        /// The store (SQL Server) connection string inside the container's entity connection string.
        /// </summary>
        protected string GetConnectionstring()
        {
            return new EntityConnectionStringBuilder(ConfigurationManager.ConnectionStrings[_entityName].ConnectionString).ProviderConnectionString;
        }

        /// <summary>
        /// The conceptual-model entity type named like the table, with its members and key members.
        /// </summary>
        protected EntityTypeBase GetColumnNames(string tableName)
        {
            return Repository.Context.MetadataWorkspace.GetItems<EntityTypeBase>(DataSpace.CSpace).First(t => t.Name == tableName);
        }
    }
}
