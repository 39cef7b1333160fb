/*
 * Ends a measurement that finished without errors. It reads this place's red-lamp and horn
 * durations, passes them with the propagator's lamp sender to the application's end-lamp routine,
 * and then switches to waiting for probe removal.
 */
using Cynerix.MultilabGlobal.Service.EconoCarbApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Service.EconoCarbApplication.State
{
    public class EndState : EconoCarbState
    {
        /// <summary>
        /// Entry point of the state
        /// </summary>
        /// <param name="Application">EconoCarb application</param>
        public override void OnEnter(Application.EconoCarbApplication Application)
        {
            // The parameter is held as whole seconds and cast to double to match
            // ApplicationEndLamp, so 5 becomes 5.0.
            var redLampTime = (double)SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.DurationOfRedLampInSeconds);
            var hornTime = (double)SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.HornTime);

            // Lamp output goes through the SendLampState delegate passed here, and the switch to
            // WaitingProbeRemovalState follows as soon as this call returns.
            Application.ApplicationEndLamp(redLampTime,
                                          hornTime,
                                          Application.Propagator.SendLampState,
                                          AutomationDataMode.All);

            // StateTransition
            Application.State = new WaitingProbeRemovalState();
        }
    }
}
