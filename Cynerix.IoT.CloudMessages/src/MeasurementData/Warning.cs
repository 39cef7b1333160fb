/*
 * Records a timestamped warning with a code and text, and both strings are null unless set.
 */
using System;

namespace Cynerix.IoT.CloudMessages.MeasurementData
{
    public record Warning
    {
        public DateTime Timestamp { get; init; }

        public string Code { get; init; } = null!;

        public string Text { get; init; } = null!;
    }
}
