using Cynerix.MultilabGlobal.Service.General.Place;
using System;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Argument is used by operation EnableSerialPower.
    /// </summary>
    public class MlgOperationArgumentEnableSerialPower : MlgOperationArgumentBase
    {
        /// <summary>
        /// The Port to enable power.
        /// </summary>
        public Int32 Port { get; set; }

        /// <summary>
        /// True enables the power on the port
        /// </summary>
        public Boolean State { get; set; }
    }
}
