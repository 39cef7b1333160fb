using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.Probe;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Sends the probe type and lamp state of a waiting application again, so clients show them.
    /// </summary>
    public class MlgOperationArgumentResendProbeAndLamps : MlgOperationArgumentPlaceBase
    {
        public Lamps Lamps { get; set; }

        public ProbeType ProbeType { get; set; }
    }
}
