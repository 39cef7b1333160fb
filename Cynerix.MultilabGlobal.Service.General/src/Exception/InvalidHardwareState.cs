using System;

namespace Cynerix.MultilabGlobal.Service.General.Exception
{
    /// <summary>
    /// The hardware is in a state that does not allow the requested action; the message names the
    /// reason (for example NoProbeAllowed while a probe is connected).
    /// </summary>
    [Serializable]
    public class InvalidHardwareState : System.Exception
    {
        public InvalidHardwareState(string message)
            : base(message)
        {
        }
    }
}
