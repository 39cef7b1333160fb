using System;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// A heat at a place (table Heat): when it started and the cloud measurement group its
    /// measurements are sent under.
    /// </summary>
    public class Heat
    {
        public string HeatNumber { get; set; }

        public Places Place { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime StartDateTimeUtc { get; set; }

        public Guid EnvisionMeasurementGroupId { get; set; }

        /// <summary>
        /// The stored heat of that number at the place, null when there is none.
        /// </summary>
        public static Heat RetrieveHeatInformation(Places place, string heatNumber)
        {
            using (DataManager dm = new DataManager())
            {
                return dm.ExecuteSelectToObject<Heat>(
                    "SELECT HeatNumber, PlaceSequenceId Place, StartDateTime, StartDateTimeUtc, EnvisionMeasurementGroupId " +
                    "FROM Heat WHERE PlaceSequenceId = @place AND HeatNumber = @heatNumber",
                    new SerializableDictionary<string, object> { { "@place", (int)place }, { "@heatNumber", heatNumber } });
            }
        }
    }
}
