using Cynerix.iM2.Hardware.Anybus.Modules.Profibus.M30;
using Cynerix.iM2.Hardware.Anybus.Modules.Profibus.M40;

namespace Cynerix.iM2.Hardware.Anybus.Modules.Profibus
{
    /// <summary>
    /// Provides access to the Profibus module generations.
    /// </summary>
    internal interface IProfibusModule
    {
        /// <summary>
        /// Gets the M30 module.
        /// </summary>
        IProfibusM30Module M30 { get; }

        /// <summary>
        /// Gets the M40 module.
        /// </summary>
        IProfibusM40Module M40 { get; }
    }
}
