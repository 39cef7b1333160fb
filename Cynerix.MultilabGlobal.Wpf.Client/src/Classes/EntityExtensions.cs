using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes
{
    /// <summary>Change checks over 031 entities and their child entities.</summary>
    public static class EntityExtensions
    {
        /// <summary>A data source of the basic setup has pending changes.</summary>
        public static bool DetailHasChanges(this BasicSetup setup)
        {
            return setup != null && setup.DataSources != null && setup.DataSources.Any(d => d != null && d.HasChanges);
        }
    }
}
