/*
 * Cloud mapping for application type 6: one temperature channel and two results, always reported
 * as measurement type "Carbon".
 */
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.Cloud.Configuration.Mapping
{
    public class CarbonMapping : ICloudMeasurementTypeMapping
    {
        public CarbonMapping(TemperatureModeEnum temperatureMode)
        {
            // Any mode other than Celsius gives "°F".
            var temperatureUnit = temperatureMode == TemperatureModeEnum.Celsius ? "°C" : "°F";

            Channels = new[]
            {
                new CloudChannelMapping(0, "TMP1", temperatureUnit, 1)
            };

            // LT is published as TL; the three-argument C entry keeps its own name.
            Results = new[]
            {
                MappingItem.Create(MappingType.Evaluation, "LT", MappingType.Evaluation, "TL"),
                MappingItem.Create(MappingType.Calculation, "C", MappingType.Calculation)
            };
        }
        public int ApplicationTypeId { get { return 6; } }
        public CloudChannelMapping[] Channels { get; }
        public MappingItem[] Results { get; }

        /// <summary>
        /// The display name is not read, so any value, null included, gives "Carbon".
        /// </summary>
        public string GetMeasurementType(string applicationDisplayName)
        {
            return @"Carbon";
        }
    }
}
