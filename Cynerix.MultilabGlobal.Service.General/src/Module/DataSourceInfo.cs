/*
 * Immutable descriptor that pairs a place with a data source type and an optional module
 * identifier; its values are set only through the constructors.
 */
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.Module
{
    public class DataSourceInfo
    {
        public Places Place { get; private set; }
        public DataSourceType DataSourceType { get; private set; }
        public string ModuleIdentifier { get; private set; }

        public DataSourceInfo(Places place, DataSourceType dataSourceType, string moduleIdentifier)
        {
            Place = place;
            DataSourceType = dataSourceType;
            ModuleIdentifier = moduleIdentifier;
        }

        /// <summary>
        /// Leaves ModuleIdentifier null.
        /// </summary>
        public DataSourceInfo(Places place, DataSourceType dataSourceType)
            :this(place, dataSourceType, null)
        {
        }
    }
}
