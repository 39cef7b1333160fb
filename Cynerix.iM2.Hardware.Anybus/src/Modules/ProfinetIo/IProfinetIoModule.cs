using Cynerix.iM2.Hardware.Anybus.Modules.ProfinetIo.M40;

namespace Cynerix.iM2.Hardware.Anybus.Modules.ProfinetIo
{
    /// <summary>
    /// Provides access to the Profinet IO module generations.
    /// </summary>
    internal interface IProfinetIoModule
    {
        /// <summary>
        /// Gets the M40 module.
        /// </summary>
        IProfinetIoM40Module M40 { get; }
    }
}
