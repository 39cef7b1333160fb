/*
 * Decides what follows when the dip time runs out. If both evaluations are already found, the
 * measurement goes straight to the error-free measuring state; otherwise it moves to cool-down. In
 * preset mode 6 it first sends a lamp update and starts two one-shot timers. Their handlers
 * capture only the application, so they fire after the state has already changed.
 */
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.TapTipApplication.Application;
using System.Timers;

namespace Cynerix.MultilabGlobal.Service.TapTipApplication.State
{
    public class DipExpiredState : TapTipState
    {
        public override void OnEnter(Application.TapTipApplication Application)
        {
            //Plateaus found correct
            if (Application.BothEvaluationsFound())
            {
                // Checked first, so a complete result skips cool-down and starts no lamp or timer
                // activity.
                Application.State = new MeasuringWithoutErrorState();
            }
            else
            {
                //It is a Automation Setup
                if (Application.TapTipPresetMode == 6)
                {
                    Lamps AutomationDataPackageSendedLamp = new Lamps
                    {
                        Green = OnOffState.UnChanged,
                        Red = OnOffState.Off,
                        Yellow = OnOffState.Off,
                        Blue = OnOffState.Off
                    };

                    // Clears red, yellow and blue while keeping green, with the second argument
                    // Off, before the delayed signals are scheduled.
                    Application.Propagator.SendLampState(AutomationDataPackageSendedLamp, OnOffState.Off);

                    // The interval is the configured seconds times 1000, so 3 gives 3000 ms. A
                    // non-positive configured value makes the Timer constructor throw, and
                    // AutoReset false makes the timer fire only once.
                    Timer iFlashRedLampTimer = new Timer(SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, Cynerix.MultilabGlobal.Service.General.Utils.ParameterName.DurationOfRedLampInSeconds) * 1000);
                    iFlashRedLampTimer.AutoReset = false;
                    iFlashRedLampTimer.Elapsed += delegate
                    {
                        // The handler runs on a thread-pool thread and sets red On with everything
                        // else unchanged. It then disposes its own timer after the single tick.
                        iFlashRedLampTimer.Stop();
                        Application.Propagator.SendLampState(new Lamps { Green = OnOffState.UnChanged, Red = OnOffState.On, Yellow = OnOffState.UnChanged, Blue = OnOffState.UnChanged }, OnOffState.UnChanged);
                        iFlashRedLampTimer.Dispose();
                    };
                    iFlashRedLampTimer.Start();

                    // Same pattern, timed by the horn time parameter; its handler leaves every
                    // lamp unchanged and sets only the second argument On.
                    Timer iPlayHornTimer = new Timer(SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, Cynerix.MultilabGlobal.Service.General.Utils.ParameterName.HornTime) * 1000);
                    iPlayHornTimer.AutoReset = false;
                    iPlayHornTimer.Elapsed += delegate
                    {
                        iPlayHornTimer.Stop();
                        Application.Propagator.SendLampState(new Lamps { Green = OnOffState.UnChanged, Red = OnOffState.UnChanged, Yellow = OnOffState.UnChanged, Blue = OnOffState.UnChanged }, OnOffState.On);
                        iPlayHornTimer.Dispose();
                    };
                    iPlayHornTimer.Start();
                }
                Application.State = new MeasuringCoolDownState();
            }
        }
    }
}
