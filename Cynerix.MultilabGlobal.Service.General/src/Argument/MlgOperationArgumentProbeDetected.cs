using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// ApplicationEnabled and SystemIsOperational are set separately and not derived from
    /// ProbeType.
    /// </summary>
    public class MlgOperationArgumentProbeDetected : MlgOperationArgumentPlaceBase
    {
        public ProbeType ProbeType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether detected probe is whitelisted for use
        /// </summary>
        public bool ApplicationEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the system is operational and accepting leadout, measurements etc.
        /// </summary>
        public bool SystemIsOperational { get; set; }
    }
}
