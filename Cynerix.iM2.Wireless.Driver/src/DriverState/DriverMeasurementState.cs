/*
 * Measurement-mode driver state: passes each newly detected module to NotifyNewModule, which
 * raises the matching typed event.
 */
using Cynerix.iM2.Wireless.Driver.Modules;

namespace Cynerix.iM2.Wireless.Driver.DriverState
{
    internal class DriverMeasurementState : DriverStateBase
    {
        internal override void OnNewModule(Module module, WirelessDriver driver)
        {
            driver.NotifyNewModule(module);
        }
    }
}
