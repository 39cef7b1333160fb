/*
 * Cloud mapping for application type 4, with a current channel, a voltage channel and a lance
 * position. Its results cover lance positions, detection times, lance speed, slag thickness and
 * delays. The two detection-time results go through ConvertToTimestamp instead of the default
 * numeric conversion, which turns a stored number into a UTC timestamp.
 */
using System;
using Cynerix.IoT.CloudMessages.Common;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.Cloud.Configuration.Mapping
{
    public class SteelSlagLevelMapping : ICloudMeasurementTypeMapping
    {
        public SteelSlagLevelMapping(TemperatureModeEnum temperatureMode)
        {
            Channels = new[]
            {
                new CloudChannelMapping(0, "STEEL_LVL_0", "mA", 1),
                new CloudChannelMapping(1, "SLAG_LVL_1", "V", 1),
                new CloudChannelMapping(2, "LANCEPOS2", null, null)
            };

            Results = new[]
            {
                MappingItem.Create(MappingType.Evaluation, "STL_LP", MappingType.Evaluation, "STEEL_LANCEPOS")
                    .OverrideUnit(UnitBehavior.Empty),
                MappingItem.Create(MappingType.Evaluation, "SLG_LP", MappingType.Evaluation, "SLAG_LANCEPOS")
                    .OverrideUnit(UnitBehavior.Empty),
                MappingItem.Create(MappingType.Evaluation, "STEEL", MappingType.Evaluation, "STEEL_DETECTIONTIME")
                    .ConvertValue(ConvertToTimestamp),
                MappingItem.Create(MappingType.Evaluation, "SLAG", MappingType.Evaluation, "SLAG_DETECTIONTIME")
                    .ConvertValue(ConvertToTimestamp),
                MappingItem.Create(MappingType.Calculation, "LSPD", MappingType.Calculation, "LANCESPEED"),
                MappingItem.Create(MappingType.Calculation, "SlgThk", MappingType.Calculation, "SLAGTHICKNESS"),
                MappingItem.Create(MappingType.Evaluation, "STL_DL", MappingType.Calculation, "STEEL_WDELAY"),
                MappingItem.Create(MappingType.Evaluation, "SLG_DL", MappingType.Calculation, "SLAG_WLDELAY")
            };
        }

        public int ApplicationTypeId
        {
            get { return 4; }
        }
        public CloudChannelMapping[] Channels { get; }
        public MappingItem[] Results { get; }

        public string GetMeasurementType(string applicationDisplayName)
        {
            return @"SteelSlagLevel";
        }

        private ConverterOutputModel ConvertToTimestamp(ConverterInputModel input)
        {
            // The raw value first goes through NumericResultHelper with the given decimals, and
            // the result is then converted to a long tick count.
            var timestampLong = Convert.ToInt64(NumericResultHelper.Create(input.Value, input.NrOfDecimals).Value);
            // The long is read as DateTime ticks of 100 nanoseconds each. The resulting DateTime
            // has unspecified kind, which ToUniversalTime treats as local time, so the value is
            // shifted by the machine's time zone: on a UTC+2 machine, ticks meaning 12:00 become
            // 10:00 UTC.
            var timestamp = new DateTime(timestampLong).ToUniversalTime();
            var valueType = ValueDataType.Timestamp;

            // A timestamp carries no unit and no decimal count; the value is a DateTime tagged
            // ValueDataType.Timestamp.
            return new ConverterOutputModel(timestamp, null, null, valueType);
        }
    }
}
