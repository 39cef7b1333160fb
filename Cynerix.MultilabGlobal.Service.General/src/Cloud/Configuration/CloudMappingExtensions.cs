/*
 * Extension helpers that pick a channel's mapping and test whether a measurement-type mapping
 * belongs to a given application type.
 */
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Service.General.Cloud.Configuration
{
    using Channel = Cynerix.MultilabGlobal.Service.General.DataEntities.Channel;

    public static class CloudMappingExtensions
    {
        /// <summary>
        /// Matches on channel number only. Returns null when no mapping lists that number, and the
        /// first entry when several share it.
        /// </summary>
        public static CloudChannelMapping GetMapping(this ICloudMeasurementTypeMapping mapping, Channel channel)
        {
            return mapping.Channels.FirstOrDefault(c => c.ChannelNumber == channel.ChannelNumber);
        }

        /// <summary>
        /// True only for an exact match with the mapping's fixed ApplicationTypeId, e.g. 6 for
        /// CarbonMapping.
        /// </summary>
        public static bool ApplicableTo(this ICloudMeasurementTypeMapping mapping, int applicationTypeId)
        {
            return mapping.ApplicationTypeId == applicationTypeId;
        }
    }
}
