/*
 * Drives a tap-tip measurement from its start until the dip ends. OnEnter stops any bath level
 * search, switches the lamps, and starts the dip, maximum-measurement and indexing components. It
 * then begins recording and replays already known results to clients. When the fixed dip timer
 * fires, the channel error codes choose between DipExpiredWithErrorState and DipExpiredState,
 * while an expired maximum timer or an abort goes straight to PostProcessingState. OnExit stops
 * only the fixed dip timer, so the maximum measurement timer keeps running into the following
 * states until PostProcessingState deactivates it.
 */
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.QuikTap;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Status;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.TapTipApplication.Application;
using System;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Component;

namespace Cynerix.MultilabGlobal.Service.TapTipApplication.State
{
    public class MeasuringState : MeasuringBaseState
    {
        public override void OnEnter(Application.TapTipApplication Application)
        {
            // The heat number is read first, so MeasurementData already holds it when it is stored
            // as the place's last measured heat number further down.
            Application.MeasurementData.HeatNumber =
                    HeatNumberServerManager.Instance[Application.Place].NextHeatNumber;

            // The flag is copied before it is cleared below; the bath level result step at the end
            // of OnEnter depends on this saved value, because the property is already false by
            // then.
            bool bathLevelWasEnabled =
                    Application.BathLevelEnabled;
            if (bathLevelWasEnabled)
            {
                // IMPORTANT: stops searching the bath level
                MlgClientManager.Instance.Execute(
                                                  new MlgOperationArgumentStopSearchingBathLevel
                                                          {
                                                                  Place = Application.Place
                                                          });
                Application.BathLevelEnabled = false;
                // Called only after the flag is cleared, so any setup it derives from
                // BathLevelEnabled sees bath level search as off.
                Application.SetApplicationAdc();
            }
            Application.SendApplicationInfoToClients();
            // Measuring lamps: yellow and blue on, red off, and green on only when the application
            // is set to show it during measurement.
            Application.Propagator.SendLampState
                    (
                     new Lamps
                             {
                                     Green = Application.ShowGreenLightDuringMeasurement ? OnOffState.On : OnOffState.Off,
                                     Red = OnOffState.Off,
                                     Yellow = OnOffState.On,
                                     Blue = OnOffState.On
                             },
                     OnOffState.Off);

            Application.FixedDipTimer.Activate();
            Application.MaxMeasurementTimer.Activate();
            // In QuikTap TC preset mode the signal analyzer channel delays are not started; that
            // mode activates the temperature observers further down instead.
            if (Application.TapTipPresetMode != TapTipApplication.Application.TapTipApplication.QuikTapTcPresetMode)
            {
                Application.SignalAnalyzerPrimaryChannelDelay.Activate();
                Application.SignalAnalyzerSecondaryChannelDelay.Activate();
            }
            Application.Indexer.Activate();
            // Recording starts here, before the bath level step at the end, which reads its
            // channel data from this recorder.
            Application.Recorder.StartRecording(Application.CurrentSample);
            Application.Propagator.SendStatus(MeasurementState.StartMeasuring, DateTime.Now, ErrorCode.NO_ERROR);
            Application.MeasurementData.SetMeasurementTimeToCurrent();
            // Checkmate measurements do not advance the place's last measured heat number.
            if (!Application.MeasurementData.IsCheckmateMeasurement)
            {
                HeatNumberServerManager.Instance.UpdateLastMeasuredHeatNumber
                        (
                         Application.Place,
                         Application.MeasurementData.HeatNumber
                        );
            }
            if (Application.TapTipPresetMode == TapTipApplication.Application.TapTipApplication.QuikTapTcPresetMode)
            {
                Application.TemperatureObserver400.Activate();
                Application.TemperatureObserver800.Activate();
                Application.TemperatureObserver1200.Activate();
                Application.TemperatureObserver1400.Activate();
                Application.TemperatureObserver1500.Activate();
                // Row number, row counter and drop count come from the shared QuikTap store. Each
                // evaluated result resolved from them is put on its recorder channel, added to the
                // calculator and sent to clients, and then the three values themselves are sent as
                // QuikTap info.
                var rowNumber = QuikTapDataStore.Instance.RowNumber;
                var rowCounter = QuikTapDataStore.Instance.RowCounter;
                var numberOfDrops = QuikTapDataStore.Instance.NumberOfDrops;
                var evaluatedResults = Application.QuikTapMetadataResolver.ResolveMetadata(rowNumber, rowCounter, numberOfDrops);
                foreach (var evaluatedResult in evaluatedResults)
                {
                    Application.Recorder.AddEvaluatedResultToChannel(evaluatedResult.ChannelNumber, evaluatedResult);
                    Application.Calculator.EvaluatedResults.Add(evaluatedResult);
                    Application.Propagator.SendEvaluatedResult(evaluatedResult);
                }

                Application.Propagator.SendQuikTapInfo(Application.Place, rowNumber, rowCounter, numberOfDrops);
            }
            // Clients get the prebuffer first and then every evaluated result already stored on
            // the measurement channels, so results created before this state are shown again.
            Application.Propagator.SendPreBuffer(Application.MeasurementData.Channels);
            foreach (var channel in Application.MeasurementData.Channels)
            {
                foreach (var mplotMarkResult in channel.EvaluatedResults)
                {
                    Application.Propagator.SendEvaluatedResult(mplotMarkResult);
                }
            }

            // Activated only when inactive, so a detector already running from an earlier state is
            // not activated a second time.
            if (Application.LanceInputDetector.State == ComponentState.Inactive)
            {
                Application.LanceInputDetector.Activate();
            }

            var bathLevelNoEvalCreated = false;

            // Only when bath level search was running at entry is the detector given the recorded
            // channel data and asked for a result. Otherwise, or when TryCreateResult returns
            // false, a no-eval sample index result is created, so one of the two result calls runs
            // on every entry.
            if (bathLevelWasEnabled)
            {
                Application.BathLevelSampleIndexDetector.ChannelData =
                        Application.Recorder.GetChannelData();

                // Try create a result if sample index is available
                bathLevelNoEvalCreated = Application.BathLevelSampleIndexDetector.TryCreateResult();
            }

            // No bath level...
            if (!bathLevelNoEvalCreated)
            {
                // .. then create an, empty eval
                Application.BathLevelSampleIndexDetector.CreateSampleIndexNoEvalResult();
            }
        }
        
        public override void OnExit(Application.TapTipApplication Application)
        {
            Application.FixedDipTimer.Deactivate();
        }
        
        /// <summary>
        /// Any error on the secondary channel (index 1) counts, but on the primary channel (index
        /// 0) any error except CLAMP_MISSING counts. Example: primary CLAMP_MISSING with secondary
        /// NO_ERROR leads to DipExpiredState, while primary NO_ERROR with secondary CLAMP_MISSING
        /// leads to DipExpiredWithErrorState.
        /// </summary>
        public override void FixedDipTimerExpired(Application.TapTipApplication Application)
        {
            bool mainErrorStatePresent = false;

            var primaryChannelErrorCode = Application.MeasurementData.Channels[0].ChannelErrorCode;
            if (Application.MeasurementData.Channels[1].ChannelErrorCode != ErrorCode.NO_ERROR)
            {
                mainErrorStatePresent = true;
            }
            if (primaryChannelErrorCode != ErrorCode.NO_ERROR && primaryChannelErrorCode != ErrorCode.CLAMP_MISSING)
            {
                mainErrorStatePresent = true;
            }

            if (mainErrorStatePresent)
            {
                Application.State = new DipExpiredWithErrorState();
                return;
            }

            Application.State = new DipExpiredState();
        }
        
        /// <summary>
        /// The maximum measurement time ends the measurement without passing through either
        /// dip-expired state.
        /// </summary>
        public override void MaximumMeasurementTimerExpired(Application.TapTipApplication app)
        {
            app.State = new PostProcessingState();
        }
        
        /// <summary>
        /// The abort code is stored as the measurement error and on channel 0, then sent to
        /// clients; PostProcessingState reads MeasurementErrorCode when choosing the end state.
        /// </summary>
        public override void AbortApplication(Application.TapTipApplication Application, ErrorCode errorCode)
        {
            Application.MeasurementData.MeasurementErrorCode = errorCode;
            Application.MeasurementData.SetChannelError(0, errorCode);
            Application.Propagator.SendApplicationError(errorCode);
            Application.State = new PostProcessingState();
        }
    }
}
