using System;

namespace Cynerix.iM2.Level2.Configuration.RegisterTelegrams
{
    /// <summary>
    /// The type is serializable and members carry implicit ordinal values, so new members belong at
    /// the end to keep stored numbers meaning the same block.
    /// </summary>
    [Serializable]
    public enum RegisterTelegramBlockTypes
    {
        /// <summary>
        /// Place Id
        /// </summary>
        PlaceId,
        /// <summary>
        /// Probe Type
        /// </summary>
        ProbeType,
        /// <summary>
        /// Place measurement State
        /// </summary>
        Status,
        Resistance,
        /// <summary>
        /// data / sample of the measuremnt
        /// </summary>
        Sample,
        /// <summary>
        /// Sample / Data index
        /// </summary>
        SampleIndex,
        /// <summary>
        /// Place Error
        /// </summary>
        Error,
        Info,
        //Result = Calculation for Data
        Result,
        /// <summary>
        /// e.g yyyMMdd (20160722 = 22.07.2016)
        /// </summary>
        MeasurementAsciiDate,
        /// <summary>
        /// e.g HHmmssff (12263102 = 12:26:31.02)12h, 26m, 31s, 2/100s
        /// </summary>
        MeasurementAsciiTime,
        /// <summary>
        /// Number of the measurement day since 01.01.1970
        /// </summary>
        MeasurementUtcDate,
        /// <summary>
        /// Number of milliseconds since last the last MeasurementUtcDate
        /// </summary>
        MeasurementUtcTime,
        HeatNumber,
        BathLevelEmfInfo,

        /// <summary>
        /// Blocks below pack SensorLab values; QubeInfoSmall is 16 bits and QubeInfoLarge 32 bits
        /// wide.
        /// </summary>
        StatusBlockInt16,
        //QuikTap rotating - start
        QuikTapRowNumber,
        QuikTapRowCounter,
        QuikTapNrOfDropsPerHeat,
        QuikTapStatus,
        //QuikTap rotating - end,

        //Qube values
        QubeInfoSmall,
        QubeInfoLarge
    }
}
