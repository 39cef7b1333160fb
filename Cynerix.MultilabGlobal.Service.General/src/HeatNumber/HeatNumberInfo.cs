using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.HeatNumber
{
    /// <summary>
    /// The heat number in use at a place.
    /// </summary>
    public class HeatNumberInfo
    {
        public Places Place { get; set; }

        public string HeatNumber { get; set; }

        /// <summary>The heat number the next measurement of the place takes (the same as HeatNumber).</summary>
        public string NextHeatNumber => HeatNumber;

        /// <summary>The heat number of the place's last started measurement.</summary>
        public string LastMeasuredHeatNumber { get; set; }
    }
}
