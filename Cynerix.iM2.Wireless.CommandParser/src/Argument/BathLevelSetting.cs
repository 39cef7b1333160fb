using System;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>
    /// Setting for the bath level.
    /// </summary>
    public class BathLevelSetting : IBitConverter
    {
        /// <summary>Enables or disables the setting.</summary>
        /// <value><c>true</c> enables; otherwise, disable</value> 
        public bool Enable { get; set; }

        /// <summary>Gets or sets the minimum threshold for triggering a value.</summary>
        /// <value>The minimum threshold.</value>
        public int MinimumThreshold { get; set; }

        /// <summary>Gets or sets the maximum threshold for triggering a value.</summary>
        /// <value>The maximum threshold.</value>
        public int MaximumThreshold { get; set; }

        /// <summary>Gets or sets the rise threshold for triggering a value.</summary>
        /// <value>The rise threshold.</value>
        public int RiseThreshold { get; set; }

        /// <summary>Specifies the size of the analyzed window at intermediate storage in 10Hz.</summary>
        /// <value>The length of the window.</value>
        public byte WindowLength { get; set; }

        /// <summary>Details for the bath level setting.</summary>
        public BathLevelSetting(bool enable, int minimumThreshold, int maximumThreshold, int riseThreshold, byte windowLength)
        {
            Enable = enable;
            MinimumThreshold = minimumThreshold;
            MaximumThreshold = maximumThreshold;
            RiseThreshold = riseThreshold;
            WindowLength = windowLength;
        }

        /// <summary>Gets the settings converted to a byte array.</summary>
        /// <returns>the settings as byte array</returns>
        public byte[] GetBytes()
        {
            // Layout is 14 bytes: enable flag (1 or 0), then min, max and rise as 4-byte ints in
            // machine byte order, then the window length byte. The field order must match what the
            // module reads.
            return ByteArray.Create(
                // Enable
                      new[] { Convert.ToByte(Enable ? 1 : 0) }
                // Min
                    , BitConverter.GetBytes(MinimumThreshold)
                // Max
                    , BitConverter.GetBytes(MaximumThreshold)
                // Rise
                    , BitConverter.GetBytes(RiseThreshold)
                // Windows length
                    ,new[]{WindowLength});
        }
    }
}
