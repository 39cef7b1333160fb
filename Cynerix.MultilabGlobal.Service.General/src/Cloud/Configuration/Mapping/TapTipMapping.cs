/*
 * Cloud mapping for application type 5, with two temperature channels and a lance position, and
 * with results republished under cloud names. The measurement type is picked from the application
 * display name among three known variants, and any other name gives "Unknown".
 */
using System;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.Cloud.Configuration.Mapping
{
    public class TapTipMapping : ICloudMeasurementTypeMapping
    {
        public TapTipMapping(TemperatureModeEnum temperatureMode)
        {
            var temperatureUnit = temperatureMode == TemperatureModeEnum.Celsius ? "°C" : "°F";

            // Both temperature channels share the unit chosen from the temperature mode; channel 2
            // has no unit or precision.
            Channels = new[]
            {
                new CloudChannelMapping(0, "TMP0", temperatureUnit, 1),
                new CloudChannelMapping(1, "TMP1", temperatureUnit, 1),
                new CloudChannelMapping(2, "LANCEPOS2", null, null)
            };

            // The first entries stay evaluations; LT is renamed TL and BlLp loses its unit.
            Results = new[]
            {
                MappingItem.Create(MappingType.Evaluation, "TMP", MappingType.Evaluation),
                MappingItem.Create(MappingType.Evaluation, "LT", MappingType.Evaluation, "TL"),
                MappingItem.Create(MappingType.Evaluation, "BlLp", MappingType.Evaluation, "BATHLVLTMP_LANCEPOS")
                    .OverrideUnit(UnitBehavior.Empty),
                MappingItem.Create(MappingType.Calculation, "C", MappingType.Calculation),
                MappingItem.Create(MappingType.Calculation, "SH", MappingType.Calculation),
                MappingItem.Create(MappingType.Evaluation, "Bl_DL", MappingType.Calculation, "BATHLVL_DELAY"),
                MappingItem.Create(MappingType.Evaluation, "BLTS", MappingType.Calculation, "BATHLVLTMP_TIME"),
                MappingItem.Create(MappingType.Evaluation, "S0_Ind", MappingType.Calculation, "SAMPLE_INDEX_CH0"),
                MappingItem.Create(MappingType.Evaluation, "S1_Ind", MappingType.Calculation, "SAMPLE_INDEX_CH1"),
                MappingItem.Create(MappingType.Evaluation, "T4", MappingType.Calculation, "TMP400C_TIME"),
                MappingItem.Create(MappingType.Evaluation, "T8", MappingType.Calculation, "TMP800C_TIME"),
                MappingItem.Create(MappingType.Evaluation, "T12", MappingType.Calculation, "TMP1200C_TIME"),
                MappingItem.Create(MappingType.Evaluation, "T14", MappingType.Calculation, "TMP1400C_TIME"),
                MappingItem.Create(MappingType.Evaluation, "T15", MappingType.Calculation, "TMP1500C_TIME")
            };
        }
        public int ApplicationTypeId { get { return 5; } }
        public CloudChannelMapping[] Channels { get; }
        public MappingItem[] Results { get; }

        public string GetMeasurementType(string applicationDisplayName)
        {
            // The match on the display name ignores case; a null name throws, because Equals is
            // called on it.
            if (applicationDisplayName.Equals(@"ApplicationTempCarbon", StringComparison.InvariantCultureIgnoreCase))
            {
                return @"TemperatureCarbon";
            }
            if (applicationDisplayName.Equals(@"ApplicationTypeMultilanceTSC", StringComparison.InvariantCultureIgnoreCase))
            {
                return @"MultilanceTSC";
            }
            if (applicationDisplayName.Equals(@"ApplicationTypeQuiKTapTC", StringComparison.InvariantCultureIgnoreCase))
            {
                return @"QuiKTapTC";
            }
            // Names without a match give "Unknown", including names that CeloxMapping accepts,
            // such as "ApplicationOxygen".
            return @"Unknown";
        }
    }
}
