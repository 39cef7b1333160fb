using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Service.General.Instrument
{
    /// <summary>
    /// The reading of one channel within an InstrumentSample.
    /// </summary>
    public class InstrumentSampleValue
    {
        public double Voltage { get; set; }

        public double Temperature { get; set; }

        public double Resistance { get; set; }

        /// <summary>
        /// Current in mA.
        /// </summary>
        public double Current { get; set; }

        public bool IsValid { get; set; }

        /// <summary>
        /// The channel settings word the reading was taken with.
        /// </summary>
        public ushort Settings { get; set; }

        public TemperatureMode TemperatureMode { get; set; }
    }
}
