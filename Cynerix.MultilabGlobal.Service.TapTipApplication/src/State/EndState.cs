/*
 * Signals a normal measurement end by driving the end-lamp routine with the configured lamp and
 * horn durations and all automation data, then waits for the probe to be removed.
 */
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.TapTipApplication.Application;

namespace Cynerix.MultilabGlobal.Service.TapTipApplication.State
{
    public class EndState : TapTipState
    {
        public override void OnEnter(Application.TapTipApplication Application)
        {
            double lDurationOfLampSignal = SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, Cynerix.MultilabGlobal.Service.General.Utils.ParameterName.DurationOfRedLampInSeconds);
            double lDurationOfHornSignal = SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, Cynerix.MultilabGlobal.Service.General.Utils.ParameterName.HornTime);

            // Both durations are read as int parameters and widened to double before being passed.
            Application.ApplicationEndLamp(lDurationOfLampSignal, lDurationOfHornSignal, Application.Propagator.SendLampState, AutomationDataMode.All);
            Application.State = new WaitForProbeRemovalState();
        }
    }
}
