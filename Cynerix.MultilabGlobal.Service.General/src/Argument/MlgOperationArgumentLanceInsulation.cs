using Cynerix.MultilabGlobal.Service.General.Place;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Resistances are compared against InsulationResistorZero; the percentage carries the fault
    /// indication.
    /// </summary>
    [KnownType(typeof(Places))]
    public class MlgOperationArgumentLanceInsulation : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Percentage value of insulation fault indication
        /// </summary>
        public double InsulationPercentage { get; set; }

        /// <summary>
        /// Used to compare every channel probe for.
        /// Used Zero point for comparison e.g. -1kOhm, 1000kOhm
        /// </summary>
        public int InsulationResistorZero { get; set; }

        /// <summary>
        /// Probe Values for current tip-current place (place 1 or 2)
        /// </summary>
        public List<double> PlaceChannelResistances { get; set; }
    }
}
