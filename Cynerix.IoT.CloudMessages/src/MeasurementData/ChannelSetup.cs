using System;

using Cynerix.IoT.CloudMessages.Common;

namespace Cynerix.IoT.CloudMessages.MeasurementData
{
    /// <summary>
    /// Represents a data change of one channel setup.
    /// </summary>
    public record ChannelSetup
    {
        /// <summary>
        /// The unique identifier of the channel.
        /// </summary>
        public Guid        Id               { get; init; }

        /// <summary>
        /// UTC time of the measurement or data change.
        /// </summary>
        public DateTime    ChangedDateTime  { get; init; }

        /// <summary>
        /// If <see cref="Unit"/> and <see cref="Precision"/> is set in <see cref="Data"/>, the 
        /// values in <see cref="Settings"/> (watchdog settings) are relative to the values in <see cref="Data"/>.
        /// If a unit is set, but <see cref="Precision"/> is not set, then all settings via <see cref="Settings"/> 
        /// are defined relative to <see cref="Unit"/>.
        /// If no <see cref="Unit"/> and <see cref="Precision"/> is not set in <see cref="Data"/>, then the defaults for
        /// watchdog <see cref="Settings"/> are relative to <see cref="ValueDataType.PPM"/>.
        /// </summary>
        public Unit        Unit {get; init;}

        /// <summary>
        /// If <see cref="Precision"/> is set in <see cref="Data"/>, the 
        /// values in <see cref="Settings"/> (watchdog settings) are relative to the values in <see cref="Data"/>.
        /// If no <see cref="Precision"/> is set in <see cref="Data"/>, then the defaults for
        /// watchdog <see cref="Settings"/> are relative to <see cref="Unit"/>.
        /// If no <see cref="Unit"/> and <see cref="Precision"/> is not set in <see cref="Data"/>, then the defaults for
        /// watchdog <see cref="Settings"/> are relative to <see cref="ValueDataType.PPM"/>.
        /// </summary>
        public int?        Precision {get; init;}

        /// <summary>
        /// Contains the watchdog settings.
        /// </summary>
        public ChannelSetting[] Settings {get; init;}

        /// <summary>
        /// Contains the values of the measurement.
        /// </summary>
        public ChannelData[] Data {get; init;}
    }
}
