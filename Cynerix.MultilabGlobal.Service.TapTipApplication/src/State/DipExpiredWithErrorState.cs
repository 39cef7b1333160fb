/*
 * Handles dip expiry with an error by reporting it through the application's shared error routine,
 * marking the measurement end as signalled and moving to cool-down.
 */
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.TapTipApplication.Application;

namespace Cynerix.MultilabGlobal.Service.TapTipApplication.State
{
    public class DipExpiredWithErrorState : TapTipState
    {
        public override void OnEnter(Application.TapTipApplication Application)
        {
            // Reads the red lamp duration parameter, widened from int to double, and passes it as
            // the signal duration.
            double lDurationOfHornSignal = SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, Cynerix.MultilabGlobal.Service.General.Utils.ParameterName.DurationOfRedLampInSeconds);

            Application.ApplicationErrorOccured(Application.Propagator.SendLampState,
                Application.Propagator.SendMeasurementErrorToWirelessDisplay,
                Application.Propagator.SendRedBlinking,
                lDurationOfHornSignal,
                OnOffState.On,
                OnOffState.On,
                false
            );

            // Set before leaving, so that EndWithErrorState later skips sending the error signals
            // a second time.
            Application.MeasurementEndAlreadySignaled = true;
            Application.State = new MeasuringCoolDownState();
        }
    }
}
