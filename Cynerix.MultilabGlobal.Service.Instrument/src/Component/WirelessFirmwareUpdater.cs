/*
 * Puts the instrument into manual control around a wireless module update or a recovery, and
 * returns it to normal afterwards. An update is routed one of two ways. A module with no ADS port
 * goes through the client manager, and its result comes from the argument's State. Any other
 * module goes to the ADS-side updater. Results are status strings. InvalidHardwareState reaches
 * the caller, and any other exception becomes "WirelessUpdateError".
 */
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Instrument.State;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Threading;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    public class WirelessFirmwareUpdater
    {
        public string UpdateModule(WirelessModule module)
        {
            try
            {
                InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.ManualControl, "ActionWirelessUpdate");
                // Waits 200 ms after the state change before starting the update.
                Thread.Sleep(200);

                // A module the receiver box reports (no ADS port; ID is its place) is programmed by
                // the wireless client it is connected to; State tells whether it was.
                if (module.AdsPort == 0)
                {
                    var update = new MlgOperationArgumentWirelessFirmwareUpdate { Place = (Places)module.ID };
                    MlgClientManager.Instance.Execute(update);
                    // Maps the State the client manager set on the argument to one of the two
                    // status strings.
                    return update.State ? "WirelessUpdateSucces" : "WirelessUpdateError";
                }

                return new Ads.WirelessFirmwareUpdater().UpdateModule(module.AdsPort, module.ID);
            }
            catch (InvalidHardwareState ex)
            {
                // Passes a hardware-state error on to the caller; the finally block still restores
                // the Normal state first.
                throw ex;
            }
            catch
            {
                return "WirelessUpdateError";
            }
            finally
            {
                // Runs after every return and every rethrow, so the instrument does not stay in
                // manual control.
                InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.Normal, "");
            }
        }

        public string RecoverModules()
        {
            try
            {
                InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.ManualControl, "ActionWirelessRecover");
                // Waits 1000 ms here, where an update waits 200 ms.
                Thread.Sleep(1000);

                return new Ads.WirelessFirmwareUpdater().RecoverModule();
            }
            catch (InvalidHardwareState ex)
            {
                throw ex;
            }
            catch
            {
                return "WirelessUpdateError";
            }
            finally
            {
                InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.Normal, "");
            }
        }
    }
}
