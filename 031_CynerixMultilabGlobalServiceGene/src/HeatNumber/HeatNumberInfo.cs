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
    }
}
