/*
 * Cloud mapping for application type 1, with three channels (temperature, EMF and lance position)
 * and a long list of evaluation and calculation results renamed for the cloud. The measurement
 * type is chosen from the application display name, so one mapping serves several application
 * variants. The temperature channel's unit follows the temperature mode given at construction.
 * Lance-position channels and results carry no unit.
 */
using System;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.Cloud.Configuration.Mapping
{
    public class CeloxMapping : ICloudMeasurementTypeMapping
    {
        public CeloxMapping(TemperatureModeEnum temperatureMode)
        {
            var temperatureUnit = temperatureMode == TemperatureModeEnum.Celsius ? "°C" : "°F";

            // Channel 2 has neither unit nor precision, so consumers must handle null for both.
            Channels = new[]
            {
                new CloudChannelMapping(0, "TMP0", temperatureUnit, 1),
                new CloudChannelMapping(1, "EMF1", "mV", 1),
                new CloudChannelMapping(2, "LANCEPOS2", null, null)
            };

            // Each entry maps a source result, found by type and name, to a cloud target. The
            // three-argument form keeps the source name, e.g. C stays C.
            Results = new[]
            {
                MappingItem.Create(MappingType.Evaluation, "TMP", MappingType.Evaluation),
                MappingItem.Create(MappingType.Evaluation, "EMF", MappingType.Evaluation),
                MappingItem.Create(MappingType.Evaluation, "BlLp", MappingType.Evaluation, "BATHLVLTMP_LANCEPOS")
                    .OverrideUnit(UnitBehavior.Empty),
                MappingItem.Create(MappingType.Evaluation, "BLpBH", MappingType.Evaluation, "BATHLVLEMF_LANCEPOS")
                    .OverrideUnit(UnitBehavior.Empty),
                MappingItem.Create(MappingType.Calculation, "C", MappingType.Calculation),
                MappingItem.Create(MappingType.Calculation, "aO", MappingType.Calculation),
                MappingItem.Create(MappingType.Calculation, "Al", MappingType.Calculation),
                MappingItem.Create(MappingType.Evaluation, "Bl_DL", MappingType.Calculation, "BATHLVL_DELAY"),
                MappingItem.Create(MappingType.Evaluation, "BL_RT", MappingType.Calculation, "BATHLVLEMF_REALTIME"),
                MappingItem.Create(MappingType.Evaluation, "BLpBHt", MappingType.Calculation, "BATHLVLEMF_HEIGHTTIME"),
                MappingItem.Create(MappingType.Evaluation, "BLpBJ", MappingType.Calculation, "BATHLVLEMF_EMFJUMP"),
                MappingItem.Create(MappingType.Evaluation, "BLTS", MappingType.Calculation, "BATHLVLTMP_TIME"),
                MappingItem.Create(MappingType.Calculation, "CuPpm", MappingType.Calculation, "Cu"),
                MappingItem.Create(MappingType.Calculation, "Si", MappingType.Calculation),
                MappingItem.Create(MappingType.Calculation, "S", MappingType.Calculation),
                MappingItem.Create(MappingType.Evaluation, "T4", MappingType.Calculation, "TMP400C_TIME"),
                MappingItem.Create(MappingType.Evaluation, "T8", MappingType.Calculation, "TMP800C_TIME"),
                MappingItem.Create(MappingType.Evaluation, "T12", MappingType.Calculation, "TMP1200C_TIME"),
                MappingItem.Create(MappingType.Evaluation, "T14", MappingType.Calculation, "TMP1400C_TIME"),
                MappingItem.Create(MappingType.Evaluation, "T15", MappingType.Calculation, "TMP1500C_TIME"),
                MappingItem.Create(MappingType.Evaluation, "S0_Ind", MappingType.Calculation, "SAMPLE_INDEX_CH0"),
                MappingItem.Create(MappingType.Evaluation, "S1_Ind", MappingType.Calculation, "SAMPLE_INDEX_CH1")
            };
        }
        public int ApplicationTypeId { get { return 1; } }
        public CloudChannelMapping[] Channels { get; }
        public MappingItem[] Results { get; }

        public string GetMeasurementType(string applicationDisplayName)
        {
            // The comparisons ignore case, so "applicationoxygen" also matches.
            // applicationDisplayName must not be null, because Equals is called on it.
            if (applicationDisplayName.Equals(@"ApplicationOxygen", StringComparison.InvariantCultureIgnoreCase)) { return @"TemperatureOxygen"; }
            // Oxygen and temperature applications share the same measurement type.
            if (applicationDisplayName.Equals(@"ApplicationTemperature", StringComparison.InvariantCultureIgnoreCase)) { return @"TemperatureOxygen"; }
            if (applicationDisplayName.Equals(@"ApplicationTypeCopper", StringComparison.InvariantCultureIgnoreCase)) { return @"TemperatureOxygenCopper"; }
            if (applicationDisplayName.Equals(@"ApplicationTypeHotMetalSilicon", StringComparison.InvariantCultureIgnoreCase)) { return @"TemperatureOxygenSilicon"; }
            if (applicationDisplayName.Equals(@"ApplicationTypeHotMetalSulphur", StringComparison.InvariantCultureIgnoreCase)) { return @"TemperatureOxygenSulfur"; }
            if (applicationDisplayName.Equals(@"ApplicationTypeMultilanceTSO", StringComparison.InvariantCultureIgnoreCase)) { return @"MultilanceTSO"; }
            if (applicationDisplayName.Equals(@"ApplicationTypeQuiKTapTO", StringComparison.InvariantCultureIgnoreCase)) { return @"QuiKTapTO"; }

            // Any name not listed, such as a misspelled one, gives "Unknown" instead of throwing.
            return @"Unknown";
        }
    }
}
