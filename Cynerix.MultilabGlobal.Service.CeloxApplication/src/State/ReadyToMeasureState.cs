/*
 * Waits for a probe to be inserted at a place. On entry it sends the temperature/oxygen
 * application type to the sampling interface, shows the ready lamps and status, and activates the
 * propagator, recorder, CJC monitor and, depending on QuikTap preset mode, the start detector and
 * primary channel observer. A start on the primary channel, or an external pulse in QuikTap mode,
 * moves the machine to ProbeEvaluationState. Wire break, CJC failure, stopped acquisition, new set
 * activation and abort all stop sample processing, fire a wire break and return this same state.
 */
using System;
using System.Timers;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.CeloxApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.CeloxApplication.State
{
    [System.CLSCompliant(false)]
    public class ReadyToMeasureState : CeloxState
    {
        public override void OnEnterState()
        {
            // send the application-type (celox (1)) to the sampling interface
            MlgClientManager.Instance.Execute(new MlgOperationArgumentTelegramApplicationType()
            {
                Place = this.Application.Place,
                CurrentApplicationType = TelegramApplicationType.ApplicationTypeTemperatureOxygen
            });

            Application.Propagator.SendLampState(new Lamps { Green = OnOffState.On, Red = OnOffState.Blinking, Yellow = OnOffState.Off }, OnOffState.Blinking);
            Application.Propagator.SendStatus(MeasurementState.ReadyToMeasure, DateTime.Now, ErrorCode.NO_ERROR);

            Application.Propagator.Activate();

            // In QuikTap-Mode no start detector is used
            if (Application.CeloxPresetMode != Cynerix.MultilabGlobal.Service.CeloxApplication.Application.CeloxApplication.QuikTapPresetMode)
            {
                // Outside QuikTap mode the start comes from this detector; in QuikTap mode it
                // comes only through StartDetectedExternalPulse, which ignores pulses in every
                // other mode.
                Application.StartDetectorPrimaryChannel.Activate();
            }

            // Start the recorder
            Application.Recorder.Activate();

            // Activate the primary channel observer unless the probe type in QuikTap preset mode comes from level 2
            if (!(Application.CeloxPresetMode == Cynerix.MultilabGlobal.Service.CeloxApplication.Application.CeloxApplication.QuikTapPresetMode
                && Application.ProbeTypeFromLevel2))
            {
                // In QuikTap mode with the probe type taken from level 2 the observer stays
                // inactive.
                Application.PrimaryChannelObserver.Activate();
            }
            // Activate the CJC failure detector
            Application.CjcStateMonitor.Activate();
        }

        public ReadyToMeasureState(CeloxApplication.Application.CeloxApplication application)
            : base(application)
        {
        }

        /// <summary>
        /// ProbeEvaluationState's entry assigns the next heat number, activates the sample indexer
        /// and starts recording the current sample.
        /// </summary>
        public override CeloxState StartDetectedPrimaryChannel()
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                String.Format("Place {0} StartDetectedPrimaryChannel in {1}", Application.Place, ToString()),
                CategorySource.CoreProcessing,
                System.Diagnostics.TraceEventType.Information,
                PriorityFilter.Low);

            return new ProbeEvaluationState(Application);
        }

        public override CeloxState StartDetectedExternalPulse()
        {
            // Outside QuikTap mode an external pulse is ignored without logging, and the state
            // stays unchanged.
            if (Application.CeloxPresetMode != Cynerix.MultilabGlobal.Service.CeloxApplication.Application.CeloxApplication.QuikTapPresetMode)
            {
                return this;
            }

            MlgLogger.Instance.WriteLogEntryAssync(
                String.Format("Place {0} StartDetectedExternalPulse in {1}", Application.Place, this),
                CategorySource.CoreProcessing,
                System.Diagnostics.TraceEventType.Information,
                PriorityFilter.Low);

            return new ProbeEvaluationState(Application);
        }

        public override CeloxState WireBreakChannel0()
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                String.Format("Place {0} WireBreakChannel0 in {1}", Application.Place, ToString()),
                CategorySource.CoreProcessing,
                System.Diagnostics.TraceEventType.Information,
                PriorityFilter.Low);

            // Processing stops first, so no samples are handled while the error lamps and timers
            // are set up.
            Application.StopProcessingSamples();
            Application.Propagator.SendStatus(MeasurementState.NoMeasurement, DateTime.Now, ErrorCode.NO_ERROR);

            Application.Propagator.SendLampState(new Lamps { Green = OnOffState.Off, Red = OnOffState.On, Yellow = OnOffState.Off, Blue = OnOffState.Blinking }, OnOffState.On);

            // Claims the red lamp for this application, so the delayed timer callbacks below only
            // change lamps if no other application has taken ownership meanwhile.
            RedLampControlManager.SetMaster(Application.Place, Application.UniqueApplicationGuid);

            // The parameter is in seconds and the timer needs milliseconds, so a value of 30 gives
            // 30000 ms. System.Timers.Timer throws ArgumentException for an interval of zero or
            // less.
            var timerShowRedLamp = new Timer(SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.PeriodBeforeProbeWithdrawalWarningIndicatorInSec) * 1000);
            // With AutoReset false the timer fires once, and its handler disposes it.
            timerShowRedLamp.AutoReset = false;
            timerShowRedLamp.Elapsed += (object _, ElapsedEventArgs ef) =>
            {
                timerShowRedLamp.Stop();

                // Only the current red lamp master changes the lamps; if another application
                // called SetMaster meanwhile, nothing is sent.
                if (RedLampControlManager.GetMaster(Application.Place).Equals(Application.UniqueApplicationGuid))
                {
                    Application.Propagator.SendLampState(new Lamps { Green = OnOffState.Blinking, Red = OnOffState.Off, Yellow = OnOffState.Blinking, Blue = OnOffState.Blinking }, OnOffState.Blinking);
                }
                timerShowRedLamp.Dispose();
            };
            timerShowRedLamp.Start();

            // The second timer runs independently of the first, so which lamp pattern is shown
            // last depends on the two configured periods.
            var timerShowHorn = new Timer(SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.PeriodBeforeHornInSec) * 1000);
            timerShowHorn.AutoReset = false;
            timerShowHorn.Elapsed += (object sender, ElapsedEventArgs args) =>
            {
                timerShowHorn.Stop();

                if (RedLampControlManager.GetMaster(Application.Place).Equals(Application.UniqueApplicationGuid))
                {
                    Application.Propagator.SendLampState(new Lamps { Green = OnOffState.Blinking, Red = OnOffState.Blinking, Yellow = OnOffState.Blinking }, OnOffState.Off);
                }
                timerShowHorn.Dispose();
            };
            timerShowHorn.Start();

            // This is the same bath level shutdown that ProbeEvaluationState performs on entry.
            if (Application.BathLevelEnabled)
            {
                MlgClientManager.Instance.Execute(new MlgOperationArgumentStopSearchingBathLevel { Place = Application.Place });
                Application.BathLevelEnabled = false;
            }
            // Channel 0 is reported with both flags true. NewSetIsBeingActivated passes the same
            // values, and DataAquisitionStopped passes false for both.
            Application.FireWireBreak(0, true, true);

            return this;
        }

        public override CeloxState CjcFailure()
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                String.Format("Place {0} CjcFailure in {1}", Application.Place, ToString()),
                CategorySource.CoreProcessing,
                System.Diagnostics.TraceEventType.Information,
                PriorityFilter.Low);

            // Here a CJC failure is treated exactly like a wire break. ProbeEvaluationState
            // instead records NO_CJC as the error.
            return WireBreakChannel0();
        }

        public override CeloxState DataAquisitionStopped()
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                String.Format("Place {0} DataAquisitionStopped in {1}", Application.Place, ToString()),
                CategorySource.CoreProcessing,
                System.Diagnostics.TraceEventType.Information,
                PriorityFilter.Low);

            // Unlike a wire break, no status is sent, no red lamp ownership is claimed, no timers
            // start and the bath level is left as it is.
            Application.StopProcessingSamples();

            Application.Propagator.SendLampState(new Lamps { Green = OnOffState.Off, Red = OnOffState.Off, Yellow = OnOffState.Off }, OnOffState.Off);

            Application.FireWireBreak(0, false, false);

            return this;
        }

        /// <summary>
        /// Does the same as DataAquisitionStopped but writes no log entry and fires the wire break
        /// with both flags true.
        /// </summary>
        public override CeloxState NewSetIsBeingActivated()
        {
            Application.StopProcessingSamples();

            Application.Propagator.SendLampState(new Lamps { Green = OnOffState.Off, Red = OnOffState.Off, Yellow = OnOffState.Off }, OnOffState.Off);

            Application.FireWireBreak(0, true, true);

            return this;
        }

        public override CeloxState AbortApplication(ErrorCode errorCode)
        {
            // The error code is ignored, so no channel error is recorded and the state does not
            // change. ProbeEvaluationState, by contrast, sets the errors and moves to
            // WaitingProbeRemovalState.
            return DataAquisitionStopped();
        }
    }
}
