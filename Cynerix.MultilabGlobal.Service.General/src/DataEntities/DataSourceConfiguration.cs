using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// A place of the active settings with its data source and channel rows: PlcChannelConfig rows
    /// for a wired place, DriverChannelConfig rows for a wireless one.
    /// </summary>
    public class DataSourceConfiguration : DataEntityBase
    {
        public PlaceConfig PlaceConfiguration { get; set; }

        public List<DataEntityBase> DetailConfiguration { get; set; } = new List<DataEntityBase>();

        /// <summary>
        /// One entry per place returned by PlaceConfig.SelectCurrent, in that order. All channel
        /// queries share a single data manager.
        /// </summary>
        public static List<DataSourceConfiguration> GetCurrentPlaceChannelConfiguration()
        {
            List<DataSourceConfiguration> result = new List<DataSourceConfiguration>();
            PlaceConfig[] places = PlaceConfig.SelectCurrent();

            using (DataManager dm = new DataManager())
            {
                foreach (PlaceConfig place in places)
                {
                    // A place without an input preset counts as wired, so it gets PLC channel rows
                    // rather than driver channel rows.
                    bool wired = place.DataSource.PlaceInputPreset == null
                                 || place.DataSource.PlaceInputPreset.WiredWireless == PlaceType.Wired;
                    result.Add(new DataSourceConfiguration
                    {
                        PlaceConfiguration = place,
                        DetailConfiguration = wired
                            ? PlcChannelConfig.GetPlcChannelConfigByPlaceConfigId(place.PlaceConfigId, dm).Cast<DataEntityBase>().ToList()
                            : DriverChannelConfig.GetDriverChannelConfigByPlaceConfigId(place.PlaceConfigId, dm).Cast<DataEntityBase>().ToList()
                    });
                }
            }

            return result;
        }
    }
}
