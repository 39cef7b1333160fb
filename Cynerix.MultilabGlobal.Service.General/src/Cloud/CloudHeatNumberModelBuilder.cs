/*
 * Builds the cloud heat-number update message from a local Heat record and the device and station
 * ids in Metadata. The payload always nests exactly one Device holding exactly one Station.
 */
using System;

using Cynerix.IoT.CloudMessages.HeatNumberUpdateV2;
using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Service.General.Cloud
{
    public static class CloudHeatNumberModelBuilder
    {
        public class Metadata
        {
            public Guid DeviceId { get; set; }
            public Guid StationId { get; set; }
        }

        /// <summary>
        /// Both arguments are dereferenced without null checks, so a null heat or metadata throws
        /// NullReferenceException.
        /// </summary>
        public static PayloadHeatNumberUpdateV2 CreateHeatNumberUpdate(Heat heat, Metadata metadata)
        {
            // ToUniversalTime leaves a Utc-kind value unchanged but treats a Local or Unspecified
            // kind as local time and shifts it.
            return new PayloadHeatNumberUpdateV2()
            {
                Devices = new Device[]
                {
                    new Device()
                    {
                        Id = metadata.DeviceId,
                        Stations = new Station[]
                        {
                            new Station()
                            {
                                Id = metadata.StationId
                            }
                        }
                    }
                },
                HeatNumber = heat.HeatNumber,
                StartDateTime = heat.StartDateTimeUtc.ToUniversalTime()
            };
        }
    }
}
