/*
 * Recovery-mode driver state: passes each newly detected module to RecoveryModuleFound instead of
 * raising the typed events.
 */
using Cynerix.iM2.Wireless.Driver.Modules;

namespace Cynerix.iM2.Wireless.Driver.DriverState
{
    internal class DriverRecoveryState : DriverStateBase
    {
        internal override void OnNewModule(Module module, WirelessDriver driver)
        {
            driver.RecoveryModuleFound(module);
        }
    }
}
