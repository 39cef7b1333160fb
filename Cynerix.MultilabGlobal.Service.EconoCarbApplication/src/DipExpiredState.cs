using Cynerix.MultilabGlobal.Service.EconoCarbApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System.Timers;

namespace Cynerix.MultilabGlobal.Service.EconoCarbApplication.State
{
    /// <summary>
    /// Entered when the fixed-dip timer expires in the measuring state; it sets the alarm lamps,
    /// schedules their later changes and hands over at once to the cool-down state.
    /// </summary>
    public class DipExpiredState : EconoCarbState
    {
        /// <summary>
        /// Entry point of the state
        /// </summary>
        /// <param name="Application">EconoCarb application</param>
        public override void OnEnter(Application.EconoCarbApplication Application)
        {
            Application.Propagator.SendLampState(new Lamps { Green = OnOffState.Blinking, Red = OnOffState.On, Yellow = OnOffState.On, Blue = OnOffState.On }, OnOffState.On);
            // Create and Init the timer for the lamps
            Timer redLampTimer = new Timer(SystemConfigurator.Instance.GetParameterValue<int>(Application.Place,
                                                                                              ParameterName.DurationOfRedLampInSeconds) * 1000);

            // One-shot timer; each timer stops and disposes itself in its own handler, so no state
            // keeps a reference to it.
            redLampTimer.AutoReset = false;
            redLampTimer.Elapsed += (sender, args) =>
            {
                redLampTimer.Stop();
                // Runs on a timer thread after the state has already moved on, so it overwrites
                // whatever lamp state was sent in the meantime. The horn blinks on only while the
                // horn timer below has not yet switched it off.
                Application.Propagator.SendLampState(new Lamps { Green = OnOffState.Blinking, Red = OnOffState.Off, Yellow = OnOffState.Blinking, Blue = OnOffState.On },
                    SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.HornTime) > SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.DurationOfRedLampInSeconds) ? OnOffState.Blinking : OnOffState.Off);
                redLampTimer.Dispose();
            };
            redLampTimer.Start();

            // Create and Init the timer for the horn
            Timer hornTimer = new Timer(SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.HornTime) * 1000);

            // Both timers start together, so the lamp state sent last depends on which of the
            // red-lamp and horn durations is longer; the horn stays off either way once this fires.
            hornTimer.AutoReset = false;
            hornTimer.Elapsed += (sender, args) =>
            {
                hornTimer.Stop();
                // This lamp state switches the horn off.
                Application.Propagator.SendLampState(new Lamps { Green = OnOffState.Blinking, Red = OnOffState.Blinking, Yellow = OnOffState.Blinking, Blue = OnOffState.On }, OnOffState.Off);
                hornTimer.Dispose();
            };
            hornTimer.Start();

            // StateTransition
            Application.State = new MeasuringCoolDownState();
        }
    }
}
