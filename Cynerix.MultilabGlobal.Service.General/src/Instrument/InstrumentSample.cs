using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.Constants;
using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.General.Instrument
{
    /// <summary>
    /// One reading of all channels of a place at one time, as the data input sources deliver it.
    /// </summary>
    public class InstrumentSample
    {
        /// <summary>
        /// Raw values the PLC reports for a channel without a valid reading.
        /// </summary>
        public const int SampleInvalidForVoltage = DataAquisitionConstants.InvalidSampleValue;

        public const int SampleInvalidForTemperature = DataAquisitionConstants.InvalidSampleValue;

        public const int SampleInvalidForResistance = DataAquisitionConstants.InvalidSampleValue;

        public long Timestamp { get; set; }

        public LancePosition LancePosition { get; set; }

        /// <summary>
        /// One value per channel; the index is the channel number.
        /// </summary>
        public List<InstrumentSampleValue> Values { get; set; } = new List<InstrumentSampleValue>();

        /// <summary>
        /// The high frequency readings this sample was taken from, where the source has them.
        /// </summary>
        public InstrumentSample[] Samples { get; set; }
    }
}
