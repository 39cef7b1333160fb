/*
 * Strategy base through which WirelessDriver.OnNewModule sends a new module down the measurement
 * or the recovery path.
 */
using Cynerix.iM2.Wireless.Driver.Modules;

namespace Cynerix.iM2.Wireless.Driver.DriverState
{
    internal abstract class DriverStateBase
    {
        internal abstract void OnNewModule(Module module, WirelessDriver driver);
    }
}
