/*
 * Runs a TapTip application while it waits for a probe dip to begin. On entry it sets the lamps,
 * maps the configured preset mode to a telegram application type and sends it, reports
 * ReadyToMeasure, and activates the propagator, recorder, start detector, channel observers and
 * CJC monitors. A primary-channel start, or an external pulse in QuikTapTC preset mode, moves the
 * application to MeasuringState. A wire break or CJC failure stops sample processing, takes
 * red-lamp mastership and starts two one-shot warning timers. Acquisition stop, new-set activation
 * and abort stop processing and set every lamp blinking.
 */
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.TapTipApplication.Application;
using System;
using System.Timers;

namespace Cynerix.MultilabGlobal.Service.TapTipApplication.State
{
    public class ReadyToMeasureState : TapTipState
    {
        public override void OnEnter(Application.TapTipApplication Application)
        {
            // Green and blue on, yellow blinking, red off; the second argument is Off here, while
            // the horn timer in WireBreak sets it to Blinking.
            Application.Propagator.SendLampState(new Lamps {Green = OnOffState.On, Red = OnOffState.Off, Yellow = OnOffState.Blinking, Blue = OnOffState.On}, OnOffState.Off);

            // Any configured value not matched below is reported as ApplicationTypeTempCarbon.
            TelegramApplicationType applicationType = TelegramApplicationType.ApplicationTypeTempCarbon;
            // The preset mode is read as an int per place and compared with the application's mode
            // constants.
            switch (SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.TapTipParameterPresetMode))
            {
                case TapTipApplication.Application.TapTipApplication.TempCarbonPresetMode:
                    applicationType = TelegramApplicationType.ApplicationTypeTempCarbon;
                    break;
                case TapTipApplication.Application.TapTipApplication.MultiLancePresetMode:
                    applicationType = TelegramApplicationType.ApplicationTypeMultilanceTSC;
                    break;
                case TapTipApplication.Application.TapTipApplication.QuikTapTcPresetMode:
                    applicationType = TelegramApplicationType.ApplicationTypeQuikTapTC;
                    break;
            }
            // The chosen type is sent for this place before the ReadyToMeasure status below.
            MlgClientManager.Instance.Execute(new MlgOperationArgumentTelegramApplicationType { Place = Application.Place, CurrentApplicationType = applicationType });

            Application.Propagator.SendStatus(MeasurementState.ReadyToMeasure, System.DateTime.Now, ErrorCode.NO_ERROR);

            Application.Propagator.Activate();
            // For ApplicationTypeQuikTapTC the primary-channel start detector stays off here; it is
            // switched on only by StartDetectedExternalPulse.
            if (applicationType != TelegramApplicationType.ApplicationTypeQuikTapTC)
            {
                Application.StartDetectorPrimaryChannel.Activate();                              
            }
            Application.Recorder.Activate();
            // Channel observers are skipped only when the preset mode is QuikTapTcPresetMode and
            // the probe type came from level 2; this checks the preset mode, not the configured
            // type above.
            if (Application.TapTipPresetMode != TapTipApplication.Application.TapTipApplication.QuikTapTcPresetMode || !Application.ProbeTypeFromLevel2)
            {
                Application.PrimaryChannelObserver.Activate();
                Application.PrimaryTempChannelObserver.Activate();
                Application.SecondaryChannelObserver.Activate();
                Application.SecondaryTempChannelObserver.Activate();
            }
            // Both CJC monitors are activated in every mode, unlike the start detector and channel
            // observers.
            Application.PrimaryChannelCjcStateMonitor.Activate();
            Application.SecondaryChannelCjcStateMonitor.Activate();           
        }


        /// <summary>
        /// Any primary-channel start detected in this state switches straight to MeasuringState.
        /// </summary>
        public override void StartDetectedPrimaryChannel(Application.TapTipApplication application)
        {
            application.State = new MeasuringState();
        }

        /// <summary>
        /// Ignored in every mode except QuikTapTcPresetMode; there the external pulse arms the
        /// start detector and starts the measurement directly.
        /// </summary>
        public override void StartDetectedExternalPulse(Application.TapTipApplication application)
        {
            if (application.TapTipPresetMode != TapTipApplication.Application.TapTipApplication.QuikTapTcPresetMode) return;
            
            // The detector is armed before the state changes, so MeasuringState gets an active
            // primary start detector in this mode.
            application.StartDetectorPrimaryChannel.Activate();

            // The message includes this state's class name through ToString.
            MlgLogger.Instance.WriteLogEntryAssync($"Place {application.Place} StartDetectedExternalPulse in {this}", CategorySource.TapTip, System.Diagnostics.TraceEventType.Information, PriorityFilter.OperatorIndication);

            application.State = new MeasuringState();
        }

        /// <summary>
        /// A broken wire blocks measuring, so processing stops, the status drops to NoMeasurement
        /// and the lamps switch to an alarm pattern.
        /// </summary>
        public override void WireBreak(Application.TapTipApplication Application, int channelNumber)
        {
            Application.StopProcessingSamples();
            Application.Propagator.SendStatus(MeasurementState.NoMeasurement, System.DateTime.Now, ErrorCode.NO_ERROR);
            // This application's GUID becomes red-lamp master for the place, and both timers below
            // compare against it.
            RedLampControlManager.SetMaster(Application.Place, Application.UniqueApplicationGuid);
            Application.Propagator.SendLampState(new Lamps { Green = OnOffState.Blinking, Red = OnOffState.On, Yellow = OnOffState.Blinking, Blue = OnOffState.Blinking }, OnOffState.On);

            // The parameter is in seconds and Timer takes milliseconds, so 5 gives 5000 ms; with
            // AutoReset false the timer fires once and then disposes itself.
            var redLampTimer = new Timer(SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.PeriodBeforeProbeWithdrawalWarningIndicatorInSec) * 1000) {AutoReset = false};
            redLampTimer.Elapsed += (sender, args) =>
            {
                redLampTimer.Stop();
                // If another application has since become master for this place, the timer changes
                // nothing.
                if (RedLampControlManager.GetMaster(Application.Place).Equals(Application.UniqueApplicationGuid))
                {
                    Application.Propagator.SendLampState(new Lamps { Green = OnOffState.Off, Red = OnOffState.Blinking, Yellow = OnOffState.Off, Blue = OnOffState.Off }, OnOffState.Off);
                }
                redLampTimer.Dispose();
            };
            redLampTimer.Start();

            // A second one-shot timer for the horn stage, with its own period in seconds.
            var hornTimer = new Timer(SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.PeriodBeforeHornInSec) * 1000) {AutoReset = false};
            hornTimer.Elapsed += (sender, args) =>
            {
                hornTimer.Stop();
                if (RedLampControlManager.GetMaster(Application.Place).Equals(Application.UniqueApplicationGuid))
                {
                    // All lamps go off and the second argument blinks, still only while this
                    // application is master.
                    Application.Propagator.SendLampState(new Lamps { Green = OnOffState.Off, Red = OnOffState.Off, Yellow = OnOffState.Off, Blue = OnOffState.Off }, OnOffState.Blinking);
                }
                hornTimer.Dispose();
            };
            hornTimer.Start();

            
            // The bath-level search is stopped only when it is enabled, and the flag is cleared so
            // a later wire break does not send the stop again.
            if (Application.BathLevelEnabled)
            {
                MlgClientManager.Instance.Execute(new MlgOperationArgumentStopSearchingBathLevel { Place = Application.Place });
                Application.BathLevelEnabled = false;
            }

            // Reports the failing channel with both flags true; DataAquisitionStopped passes
            // channel 0 and both flags false.
            Application.FireWireBreak(channelNumber, true, true);
        }

        public override void CjcFailure(Application.TapTipApplication Application, int channelNumber)
        {
            // A CJC failure is handled exactly like a wire break on the same channel.
            WireBreak(Application, channelNumber);
        }

        public override void DataAquisitionStopped(Application.TapTipApplication Application)
        {
            Application.StopProcessingSamples();
            Application.Propagator.SendLampState(new Lamps {Green = OnOffState.Blinking, Red = OnOffState.Blinking, Yellow = OnOffState.Blinking, Blue = OnOffState.Blinking}, OnOffState.Blinking);
            // Channel 0 with both flags false, unlike WireBreak and NewSetIsBeingActivated, which
            // pass true.
            Application.FireWireBreak(0, false, false);
          
        }

        public override void NewSetIsBeingActivated(Application.TapTipApplication Application)
        {
            Application.StopProcessingSamples();
            Application.Propagator.SendLampState(new Lamps { Green = OnOffState.Blinking, Red = OnOffState.Blinking, Yellow = OnOffState.Blinking, Blue = OnOffState.Blinking }, OnOffState.Blinking);
            // Same lamps as DataAquisitionStopped, but the wire-break event is raised with both
            // flags true.
            Application.FireWireBreak(0, true, true);
           
        }

        public override void AbortApplication(Application.TapTipApplication Application, ErrorCode errorCode)
        {
            // The error code is not used; an abort is handled exactly like an acquisition stop.
            DataAquisitionStopped(Application);
        }

        /// <summary>
        /// Overrides the base class, which would throw, so this event is ignored in this state.
        /// </summary>
        public override void PostbufferingFinished(Application.TapTipApplication app) {}
    }
}
