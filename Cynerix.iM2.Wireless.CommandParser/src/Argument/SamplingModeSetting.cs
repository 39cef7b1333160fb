using Cynerix.iM2.Wireless.CommandParser.Interfaces;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>Setting and configurating the sampling mode.</summary>
    public class SamplingModeSetting : IBitConverter
    {
        /// <summary>Gets or sets the Number of samples as part of a measured value.</summary>
        /// <value>The number of samples.</value>
        public byte NrOfSamples { get; set; }

        /// <summary>Prevents a default instance of the <see cref="SamplingModeSetting" /> class from being created.</summary>
        private SamplingModeSetting()
        {
        }

        /// <summary>Creates the default sampling mode with 1Hz.</summary>
        /// <returns>returns instance of SamplingModeSetting</returns>
        public static SamplingModeSetting CreateDefaultSamplingMode()
        {
            // One sample per measured value is the default mode.
            return new SamplingModeSetting {NrOfSamples = 1};
        }

        /// <summary>Create 50Hz sampling mode.</summary>
        /// <returns>instance of SamplingModeSetting</returns>
        public static SamplingModeSetting Create50HzSamplingMode()
        {
            // Five samples per measured value are used for the 50Hz mode.
            return new SamplingModeSetting {NrOfSamples = 5};
        }

        /// <summary>Gets the settings converted to a byte array.</summary>
        /// <returns>the settings as byte array.</returns>
        public byte[] GetBytes()
        {
            // The whole setting is a single byte holding the sample count.
            return new[]
            {
                NrOfSamples
            };
        }
    }
}
