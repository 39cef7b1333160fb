/*
 * Battery report for a place, holding state of charge and voltage as doubles.
 */
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// describes the instrument's battery status
    /// </summary>
    public class MlgOperationArgumentBatteryStatus : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Stored as given; this class converts no units and checks no range.
        /// </summary>
        public double StateOfCharge { get; set; }
        public double Voltage { get; set; }
    }
}
