using System.Runtime.Serialization;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Asks for the last NumberOfData values of a place up to a measurement, for the trend chart.
    /// </summary>
    [KnownType(typeof(MeasurementTrendingRequest))]
    public class TrendingRequest
    {
        public int MeasurementId { get; set; }

        public int NumberOfData { get; set; }

        public Places Place { get; set; }
    }

    /// <summary>
    /// A trending request for the results of one evaluation type.
    /// </summary>
    public class MeasurementTrendingRequest : TrendingRequest
    {
        public int EvaluationTypeId { get; set; }
    }
}
