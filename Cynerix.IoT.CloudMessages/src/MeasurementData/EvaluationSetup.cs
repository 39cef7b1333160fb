using System;

using Cynerix.IoT.CloudMessages.Common;

namespace Cynerix.IoT.CloudMessages.MeasurementData
{
    /// <summary>
    /// Represents a data change of one channel setup.
    /// </summary>
    public record EvaluationSetup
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
        /// Contains the configuration settings.
        /// </summary>
        public EvaluationSetting[] Settings {get; init;}

        /// <summary>
        /// Contains the values of the measurement.
        /// </summary>
        public EvaluationData[] Data {get; init;}
    }
}
