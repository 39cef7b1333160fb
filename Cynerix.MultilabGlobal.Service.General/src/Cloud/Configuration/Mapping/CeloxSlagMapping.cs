/*
 * Cloud mapping for application type 3: a single EMF channel in mV and six results, with the same
 * measurement type whatever the display name.
 */
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.Cloud.Configuration.Mapping
{
    public class CeloxSlagMapping : ICloudMeasurementTypeMapping
    {
        public CeloxSlagMapping(TemperatureModeEnum temperatureMode)
        {
            Channels = new[]
            {
                new CloudChannelMapping(0, "EMF1", "mV", 1)
            };

            Results = new[]
            {
                MappingItem.Create(MappingType.Evaluation, "EMF", MappingType.Evaluation),
                MappingItem.Create(MappingType.Calculation, "FeO", MappingType.Calculation),
                MappingItem.Create(MappingType.Calculation, "FeO_MnO", MappingType.Calculation, "FeO+MnO"),
                MappingItem.Create(MappingType.Evaluation, "S_4", MappingType.Calculation, "SLOPE_FLAG"),
                MappingItem.Create(MappingType.Evaluation, "S_5", MappingType.Calculation, "NOISE_FLAG"),
                MappingItem.Create(MappingType.Evaluation, "S_6", MappingType.Calculation, "SHAPE_FLAG")
            };
        }
        public int ApplicationTypeId { get { return 3; } }
        public CloudChannelMapping[] Channels { get; }
        public MappingItem[] Results { get; }

        /// <summary>
        /// Always returns "SlagOxygen"; the argument is not read.
        /// </summary>
        public string GetMeasurementType(string applicationDisplayName)
        {
            return @"SlagOxygen";
        }
    }
}
