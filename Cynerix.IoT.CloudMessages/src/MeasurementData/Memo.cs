using System;

namespace Cynerix.IoT.CloudMessages.MeasurementData
{
    /// <summary>
    /// memo class containing time stamp and memo content
    /// </summary>
    public record Memo
    {
        /// <summary>
        /// time stamp
        /// </summary>
        public DateTime Timestamp { get; init; }
        /// <summary>
        /// memo text
        /// </summary>
        public string Text { get; init; } = string.Empty;
    }
}
