/*
 * Pairs each place of the current place configuration set with its channel configurations.
 * GetCurrentPlaceChannelConfiguration first reads the places of the set that an active Config row
 * points to. For each place it then queries that place's channels on the same DataManager and
 * wraps both in a new PlaceChannelConfig, so N places cost 1 + N queries.
 */
namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    using Cynerix.MultilabGlobal.CustomCollections;
    using Cynerix.MultilabGlobal.Service.DataEngine;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Text;

    /// <summary>
    /// The place is settable, but the channel collection has no setter and is created empty with
    /// each instance, so it is never null and is filled through Add.
    /// </summary>
    public class PlaceChannelConfig : DataEntityBase
    {
        /// <summary>
        /// The private locked place configuration backing field 
        /// </summary>
        private PlaceConfig _placeConfiguration;
     
        /// <summary>
        /// The collection of place channel configurations
        /// </summary>
        private Collection<ChannelConfig> _channelConfigurations = new Collection<ChannelConfig>();

        /// <summary>
        /// Gets or sets the place configuration.
        /// </summary>
        public PlaceConfig PlaceConfiguration
        {
            get { return _placeConfiguration; }
            set { _placeConfiguration = value; }
        }

        /// <summary>
        /// Gets the channel configurations.
        /// </summary>
        public Collection<ChannelConfig> ChannelConfigurations
        {
            get { return _channelConfigurations; }
        }

        /// <summary>
        ///  Gets the place config id.
        /// </summary>
        /// <returns>A list of all place channel configs</returns>
        public static List<PlaceChannelConfig> GetCurrentPlaceChannelConfiguration()
        {
            var placeChannelConfigs = new List<PlaceChannelConfig>();

            using (var datamanager = new DataManager())
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("SELECT p.PlaceConfigID, PlaceSequenceId, p.PlaceConfigDescription Description, ");
                sb.Append("	   p.PlaceConfigSetId, p.PortNumber, p.WiredWireless, p.PlaceName, p.UseForAutoLance ");
                sb.Append("FROM PlaceConfigSet s JOIN Config cg ON cg.CurrentPlaceConfigurationId ");
                sb.Append("     = s.PlaceConfigSetId JOIN PlaceConfig p ON p.PlaceConfigSetId ");
                sb.Append("	 = s.PlaceConfigSetId ");
                // Because of the joins, if more than one matching Config row passes this filter, a
                // place can appear once per such row.
                sb.Append("WHERE IsCurrentlyActive = 1 ");

                var placeConfigs = datamanager.ExecuteSelect<PlaceConfig>(sb.ToString(), null);

                foreach (var placeConfig in placeConfigs)
                {
                    var channelConfig = new StringBuilder();
                    // The three channel variable columns are aliased with a Channel prefix, for
                    // example BeckhoffVariableName becomes ChannelBeckhoffVariableName.
                    channelConfig.Append("SELECT c.ChannelConfigId, c.ChannelNumber, c.BeckhoffVariableName ChannelBeckhoffVariableName, c.BeckhoffIndexGroup ChannelBeckhoffIndexGroup, c.BeckhoffIndexOffset ChannelBeckhoffIndexOffset, c.SampleSpeed, IsEnabled, UseForAutoLance ");
                    channelConfig.Append("FROM PlaceConfigSet s JOIN Config cg ON cg.CurrentPlaceConfigurationId  ");
                    channelConfig.Append("     = s.PlaceConfigSetId JOIN PlaceConfig p ON p.PlaceConfigSetId  ");
                    channelConfig.Append("	 = s.PlaceConfigSetId JOIN ChannelConfig c ON c.PlaceConfigSetId = ");
                    channelConfig.Append("	 p.PlaceConfigSetId AND p.PlaceConfigId = c.PlaceConfigId ");
                    // Channels are matched on both the set ID and the place ID of the place, and
                    // the WHERE clause narrows the result to the one place of this iteration.
                    channelConfig.Append("WHERE p.PlaceConfigId = @placeConfigID ");

                    var parameterDictionary = new SerializableDictionary<string, object>()
                        {
                            { "@placeConfigID", placeConfig.PlaceConfigId }
                        };

                    // A new wrapper for each place, so each place owns a separate channel
                    // collection.
                    var placeChannelConfiguration = new PlaceChannelConfig();
                    placeChannelConfiguration.PlaceConfiguration = placeConfig;

                    var channelConfigs = datamanager.ExecuteSelect<ChannelConfig>(channelConfig.ToString(), parameterDictionary);

                    foreach (var config in channelConfigs)
                    {
                        // Channels keep the order in which the query returns them; the query has
                        // no ORDER BY.
                        placeChannelConfiguration.ChannelConfigurations.Add(config);
                    }

                    placeChannelConfigs.Add(placeChannelConfiguration);
                }
            }

            // One entry per place row read above; the list is empty when no place matches.
            return placeChannelConfigs;
        }
    }
}
