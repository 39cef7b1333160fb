/*
 * Finishes a measurement that ended with an error, sending the error signals only if they were not
 * already sent, then waits for probe removal.
 */
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.TapTipApplication.Application;

namespace Cynerix.MultilabGlobal.Service.TapTipApplication.State
{
    public class EndWithErrorState : TapTipState
    {
        public override void OnEnter(Application.TapTipApplication Application)
        {
            // When the end was already signalled on entry to cool-down, nothing is sent again;
            // probe removal is awaited either way.
            if (!Application.MeasurementEndAlreadySignaled)
            {
                // Uses the red lamp duration parameter as the signal duration, the same as
                // DipExpiredWithErrorState.
                double lDurationOfHornSignal = SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, Cynerix.MultilabGlobal.Service.General.Utils.ParameterName.DurationOfRedLampInSeconds);

                // Calls the same routine as DipExpiredWithErrorState but passes Off for both
                // switch arguments where that state passes On; the final flag is false in both.
                Application.ApplicationErrorOccured(Application.Propagator.SendLampState,
                    Application.Propagator.SendMeasurementErrorToWirelessDisplay,
                    Application.Propagator.SendRedBlinking,
                    lDurationOfHornSignal,
                    OnOffState.Off,
                    OnOffState.Off,
                    false
                );
            }

            Application.State = new WaitForProbeRemovalState();
        }
    }
}
