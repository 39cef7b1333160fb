/*
 * Runs bath-level EMF detection for the wired case in three steps on the shared application
 * object. Initiate sets the ADC and, when high-frequency recording is on, anchors the 250 Hz
 * recorder at the newest channel-0 sample. Start sends a start-detection request with the
 * evaluation window settings to the client manager. VerifyResults fills gaps once detection is
 * over: it forwards quality-two results where quality one found nothing and adds no-eval results.
 * Each forwarded result goes to the recorder on channel 1, the calculator's evaluated results and
 * the propagator.
 */
using System;
using System.Linq;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.CeloxApplication.Application;
using Cynerix.MultilabGlobal.Service.CeloxApplication.Helpers;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.CeloxApplication.BathLevelEmfStrategies
{
    internal class WiredDetectionStrategy : IBathLevelEmfStrategy
    {
        /// <summary>
        /// Sample index of the newest channel-0 sample when 250 Hz recording began. It is set only
        /// in Initiate and only when that recording is enabled; otherwise it keeps its earlier
        /// value, which is 0 on a new instance.
        /// </summary>
        public double StartingPoint250HzSampleIndex { get; private set; }

        public void Initiate(CeloxApplication.Application.CeloxApplication application)
        {
            // The ADC call comes before the recording branch, so it runs whether or not 250 Hz
            // samples are recorded.
            application.SetApplicationAdc(false);

            if (application.Recorder.RecordHighFrequencySamplesBathLevelEmf)
            {
                MlgLogger.Instance.WriteLogEntryAssync("Recording samples @ 250hz", CategorySource.ServiceApplication, System.Diagnostics.TraceEventType.Information, PriorityFilter.Full);
                // LINQ Last() throws InvalidOperationException if channel 0 holds no samples yet,
                // so Initiate expects sampling to have started.
                var lastSample = application.MeasurementData.Channels[0].Samples.Last();
                StartingPoint250HzSampleIndex = lastSample.SampleIndex;
                // The start timestamp and StartingPoint250HzSampleIndex both come from the same
                // sample, so both mark one point in time.
                application.BathLevelEmf250HzSampleRecorder.StartTimestamp = lastSample.Timestamp;
                application.BathLevelEmf250HzSampleRecorder.Activate();
            }
        }

        public void Start(CeloxApplication.Application.CeloxApplication application)
        {
            // NaN when there is no application or no secondary-channel evaluation. The offset is
            // passed as its own field here, rather than added to this value as the wireless
            // strategy does.
            double bathLevelEmfEvalWindowEndTime = application?.SecondaryChannelEvaluation?.Value ?? Double.NaN;
            MlgOperationArgumentStartBathLevelEmfDetectionWired arg = new MlgOperationArgumentStartBathLevelEmfDetectionWired
            {
                Place = application.Place,
                EmfEvalWindowOffsetEnabled = application.BathLevelEmf_EmfEvalWindowOffsetEnabled,
                EmfEvalWindowOffset = application.BathLevelEmf_EmfEvalWindowOffset,
                EmfEvaluation = bathLevelEmfEvalWindowEndTime
            };
            // This method only hands the request to the client manager; it activates no analyzer
            // itself.
            MlgClientManager.Instance.Execute(arg);
        }

        public void VerifyResults(CeloxApplication.Application.CeloxApplication application)
        {
            // Quality two is only a fallback. If quality one's ResultFound is false and quality
            // two holds a result, that result is recorded, added and sent.
            if (!application.BathLevelEmfSampleIndexDetectorQualityOne.ResultFound && application.BathLevelEmfSampleIndexDetectorQualityTwo.Result != null)
            {
                var result = application.BathLevelEmfSampleIndexDetectorQualityTwo.Result;
                application.Recorder.AddEvaluatedResultToChannel(1, result);

                application.Calculator.EvaluatedResults.Add(result);
                application.Propagator.SendEvaluatedResult(result);
            }

            // Runs on every call, whatever the quality-one and quality-two outcome.
            application.BathLevelEmfSampleIndexDetectorRealTime.CreateSampleIndexNoEvalResult();

            // With neither quality level found, quality one is asked to create its no-eval result.
            if (!application.BathLevelEmfSampleIndexDetectorQualityOne.ResultFound && !application.BathLevelEmfSampleIndexDetectorQualityTwo.ResultFound)
            {
                application.BathLevelEmfSampleIndexDetectorQualityOne.CreateSampleIndexNoEvalResult();
            }

            // The lance input uses the same fallback: quality two's result when present, otherwise
            // a no-calc evaluation from quality one. Nothing happens here if quality one already
            // detected the lance position.
            if (!application.BathLevelEmfLanceInputDetectorQualityOne.LancePositionDetected)
            {
                if (application.BathLevelEmfLanceInputDetectorQualityTwo.Result != null)
                {
                    var lanceInputResult = application.BathLevelEmfLanceInputDetectorQualityTwo.Result;
                    application.Recorder.AddEvaluatedResultToChannel(1, lanceInputResult);
                    application.Propagator.SendEvaluatedResult(lanceInputResult);
                    application.Calculator.EvaluatedResults.Add(lanceInputResult);
                }
                else
                {
                    application.BathLevelEmfLanceInputDetectorQualityOne.GenerateNoCalcEvaluation();
                }
            }


            // The jump no-eval result is recorded, added to the calculator and sent on every call,
            // without any condition.
            application.Recorder.AddEvaluatedResultToChannel(1, application.BathLevelEmfJumpNoEval);
            application.Calculator.EvaluatedResults.Add(application.BathLevelEmfJumpNoEval);
            application.Propagator.SendEvaluatedResult(application.BathLevelEmfJumpNoEval);
        }
    }
}
