/*
 * Ends a measurement that finished with errors. The application's error routine gets the
 * propagator's lamp, wireless-display error and red-blink senders along with the red-lamp
 * duration, and then the state moves to waiting for probe removal.
 */
using Cynerix.MultilabGlobal.Service.EconoCarbApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.EconoCarbApplication.State
{
    public class EndWithErrorState : EconoCarbState
    {
        /// <summary>
        /// Entry point of the state
        /// </summary>
        /// <param name="Application">EconoCarb application</param>
        public override void OnEnter(Application.EconoCarbApplication Application)
        {
            // Read for this place as whole seconds and widened to double for the error routine.
            var redLampTime = (double)SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.DurationOfRedLampInSeconds);
            // Both lamp-state arguments are Off and the flag is false, whereas
            // MeasuringWithErrorState passes Off, On and true in these positions.
            Application.ApplicationErrorOccured(Application.Propagator.SendLampState,
                                                Application.Propagator.SendMeasurementErrorToWirelessDisplay,
                                                Application.Propagator.SendRedBlinking,
                                                redLampTime,
                                                OnOffState.Off,
                                                OnOffState.Off,
                                                false);
            // StateTransition
            Application.State = new WaitingProbeRemovalState();
        }
    }
}
