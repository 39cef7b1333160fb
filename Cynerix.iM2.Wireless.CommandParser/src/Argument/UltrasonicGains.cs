using Cynerix.iM2.Wireless.CommandParser.Utils;
using System;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>
    /// Hold the UltraSonic Status
    /// </summary>
    public class UltrasonicGains
    {
        /// <summary>
        /// Gets/sets the default gain (valid for drawing SDI messages only)
        /// </summary>
        public Enum.UsGain DefaultGain { get; set; }

        /// <summary>
        /// Gets/sets the Set gain
        /// </summary>
        public Enum.UsGain SetGain { get; set; }

        /// <summary>
        /// Gets/sets the Actual set gain
        /// </summary>
        public Enum.UsGain ActualGain { get; set; }

        /// <summary>
        /// Gets/sets the Default short pole (valid for drawing SDI messages only)
        /// </summary>
        public bool DefaultShortPole { get; set; }

        /// <summary>
        /// Gets/sets the Actually short pole
        /// </summary>
        public bool ActualShortPole { get; set; }

        /// <inheritdoc />
        public UltrasonicGains()
        {
        }

        internal UltrasonicGains(byte[] data)
        {
            // Needs 5 bytes: three gain bytes cast to the enum without checking, then two short
            // pole flags where only 1 counts as true.
            DefaultGain = (Enum.UsGain)data[0];
            SetGain = (Enum.UsGain)data[1];
            ActualGain = (Enum.UsGain)data[2];
            DefaultShortPole = data[3] == 1;
            ActualShortPole = data[4] == 1;
        }
        
        /// <inheritdoc />
        public override String ToString()
        {
            return String.Format("[DefaultGain={0};SetGain={1};ActualGain={2};DefaultShortPole={3};ActualShortPole={4}]",
                DefaultGain, SetGain, ActualGain, DefaultShortPole, ActualShortPole);
        }
    }
}
