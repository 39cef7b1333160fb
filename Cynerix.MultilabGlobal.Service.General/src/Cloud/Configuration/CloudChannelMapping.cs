/*
 * Describes how one numbered acquisition channel is named in cloud output, together with its unit
 * and decimal precision; instances cannot change after construction.
 */
namespace Cynerix.MultilabGlobal.Service.General.Cloud.Configuration
{
    public class CloudChannelMapping
    {
        public int ChannelNumber { get; }
        public string ChannelName { get; }
        public string Unit { get; }
        /// <summary>
        /// Null when a channel has no precision; the mapping classes pass null for both unit and
        /// precision on lance-position channels.
        /// </summary>
        public int? Precision { get; }

        public CloudChannelMapping(int channelNumber, string channelName, string unit, int? precision)
        {
            ChannelNumber = channelNumber;
            ChannelName = channelName;
            Unit = unit;
            Precision = precision;
        }
    }
}
