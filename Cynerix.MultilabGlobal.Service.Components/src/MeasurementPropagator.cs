/*
 * Forwards one place's measurement data, status and lamp commands to clients. Each message becomes
 * an MlgOperationArgument object passed to MlgClientManager.Instance.Execute. Most send methods do
 * nothing when Place is Simulation. The sample, pre-buffer, wireless-display and QuikTap methods
 * send regardless, and the last three use a place given by the caller. ChannelNumbers selects
 * which sample channels are forwarded and which evaluated results are accepted. Some methods
 * update the shared EvaluationByte and StatusWord singletons before announcing the status word
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Status;
using Cynerix.MultilabGlobal.Service.General.Lamp;

namespace Cynerix.MultilabGlobal.Service.Components
{
    public class MeasurementPropagator : ComponentBase
    {
        /// <summary>
        /// Undefined is the not-set marker that Initialize rejects.
        /// </summary>
        private Places _place = Places.Undefined;
        /// <summary>
        /// Source indices into Sample.Values; null until set, which Initialize rejects.
        /// </summary>
        private List<int> _channelNumber;
        /// <summary>
        /// Copied into every automation-data argument as BlueLampOnAcOutActive.
        /// </summary>
        private bool _blueLampEnabled;

        public Places Place
        {
            get
            {
                return _place;
            }
            set
            {
                _place = value;
            }
        }

        public List<int> ChannelNumbers
        {
            get
            {
                return _channelNumber;
            }
            set
            {
                _channelNumber = value;
            }
        }

        public bool BlueLampEnabled
        {
            get
            {
                return _blueLampEnabled;
            }
            set
            {
                _blueLampEnabled = value;
            }
        }

        private static void ThrowException(string message)
        {
            throw new NotProperlyInitializedException(message);
        }

        #region Public methods

        /// <summary>
        /// SpecifyKind only relabels the timestamp as UTC without converting it, so a 10:00 local
        /// value is sent as 10:00 UTC.
        /// </summary>
        public void SendStatus(MeasurementState state, DateTime timestamp, ErrorCode measurementErrorCode = ErrorCode.NO_ERROR)
        {
            if (_place != Places.Simulation)
            {
                var argument = new MlgOperationArgumentMeasurement { Place = _place, State = state, Timestamp = DateTime.SpecifyKind(timestamp, DateTimeKind.Utc), MeasurementFinallyErrorCode = measurementErrorCode };
                MlgClientManager.Instance.Execute(argument);
            }
        }

        /// <summary>
        /// Results for channels outside ChannelNumbers are dropped. Error-quality results are still
        /// sent, but they leave the evaluation byte and status word unchanged.
        /// </summary>
        public void SendEvaluatedResult(EvaluatedResult evaluatedResult)
        {
            if (_place != Places.Simulation && _channelNumber.Contains(evaluatedResult.ChannelNumber))
            {
                if (evaluatedResult.Quality != EvaluatedResultQuality.Error)
                {
                    // The evaluation byte is updated before the status word change and the result
                    // itself are executed.
                    EvaluationByte.Instance.SetEvaluatedResult(_place, evaluatedResult);
                    var statusArgument = StatusWord.StatusWordChanged(_place);
                    MlgClientManager.Instance.Execute(statusArgument);
                }

                var argument = new MlgOperationArgumentEvaluatedResult { Place = _place, EvaluatedResult = evaluatedResult };
                MlgClientManager.Instance.Execute(argument);
            }
        }

        public void SendCalculatedResult(List<CalculatedResult> calculatedResultList)
        {
            // An empty list sends nothing; a null list makes Any throw ArgumentNullException.
            if (_place != Places.Simulation && calculatedResultList.Any())
            {
                var argument = new MlgOperationArgumentCalculatedResult { Place = _place, CalculatedResultList = calculatedResultList};
                MlgClientManager.Instance.Execute(argument);
            }
        }

        public void SendTransmissionComplete()
        {
            if (_place != Places.Simulation)
            {
                // Order: set the data-complete bit, announce the status word change, then trigger
                // the DIO transmission-complete command.
                StatusWord.Instance.SetValue(_place, StatusWord.DataCompleteSection, true);
                var StatusWordchangeArgument = StatusWord.StatusWordChanged(_place);
                MlgClientManager.Instance.Execute(StatusWordchangeArgument);
                MlgClientManager.Instance.Execute(new MlgOperationArgumentTriggerDioTransmissionComplete { Place = _place });
            }
        }

        public void SendErrorMessage(ErrorMesssage message)
        {
        }

        public void SendApplicationError(ErrorCode errCode)
        {
            if (_place != Places.Simulation)
            {
                var applicationErrorArg = new MlgOperationArgumentApplicationError { Place = _place, Error = errCode };
                MlgClientManager.Instance.Execute(applicationErrorArg);
            }
        }

        public void SendLampState(Lamps lamp, OnOffState horn)
        {
            SendLampState(lamp, horn, AutomationDataMode.All);
        }

        /// <summary>
        /// Never waits for the DIO update; the returned timestamp is discarded.
        /// </summary>
        public void SendLampState(Lamps lamp, OnOffState horn, AutomationDataMode mode)
        {
            SendLampStateWithTimeStamp(lamp, horn, mode, false);
        }

        public void SendRedBlinking(OnOffState blinking)
        {
            if (_place == Places.Simulation)
            {
                return;
            }
            MlgOperationArgumentAutomationRedBlinking args = new MlgOperationArgumentAutomationRedBlinking();
            args.Place = _place;
            args.Blinking = blinking;
            MlgClientManager.Instance.Execute(args);
        }

        /// <summary>
        /// Returns DateTime.MinValue in simulation, when no command is sent. Otherwise it returns
        /// the timestamp carried by the executed argument.
        /// </summary>
        public DateTime SendLampStateWithTimeStamp(Lamps lamp, OnOffState horn, AutomationDataMode mode, bool waitForCommandToFinish = false)
        {
            if (_place != Places.Simulation)
            {
                var args = new MlgOperationArgumentAutomationData
                {
                    Place = _place,
                    Green = lamp.Green,
                    Red = lamp.Red,
                    Yellow = lamp.Yellow,
                    Blue = lamp.Blue == OnOffState.Blinking ? OnOffState.On : lamp.Blue,
                    Horn = horn,
                    BlueLampOnAcOutActive = BlueLampEnabled,
                    Mode = mode
                };
                MlgClientManager.Instance.Execute(args);

                if (waitForCommandToFinish)
                {
                    // WaitOne without a timeout blocks until the handle is signalled.
                    args.TimestampSetOnDio.WaitOne(); //Wait until dio output has been updated
                }

                // When waitForCommandToFinish is false, this is read without waiting for the DIO
                // update.
                return args.TimestampDataWrittenOnDIO; //That is the timestamp which is associated with the automation command
            }

            return DateTime.MinValue;
        }

        public void SendApplicationInfo(ApplicationInfo info)
        {
            if (_place != Places.Simulation)
            {
                var argument = new MlgOperationArgumentApplicationInfo { Place = _place, ApplicationInformation = info };
                MlgClientManager.Instance.Execute(argument);
            }
        }

        public void SendExistingDataToSpecificClient(IMeasurementCallbackHandler handler, Measurement measurement)
        {
        }

        public void SendApplicationInfoToSpecificClient(IMeasurementCallbackHandler handler, ApplicationInfo info)
        {
        }

        public void SendStartedToSpecificClient(IMeasurementCallbackHandler handler)
        {
        }
        #endregion

        #region Overrides

        protected override void DoInternalWork(Sample sample)
        {
            // Wraps the single sample so the batch path handles it.
            SendSamplesToClient(new List<Sample>() { sample });
        }
        #endregion

        /// <summary>
        /// Each selected source index is renumbered densely in source order. With ChannelNumbers
        /// [1, 3] and four values, source 1 becomes ChannelNumber 0 and source 3 becomes 1. One
        /// argument is always executed, even when the list is empty.
        /// </summary>
        public void SendSamplesToClient(List<Sample> samples)
        {
            List<ChannelSample> channelSampleList = new List<ChannelSample>();

            foreach (Sample sample in samples)
            {
                // i tracks the source index and channelNumber the output index; both restart for
                // each sample.
                int i = 0;
                int channelNumber = 0;
                sample.Values.ForEach((value) =>
                {
                    if (_channelNumber.Contains(i))
                    {
                        var channelSample = new ChannelSample()
                        {
                            SampleIndex = sample.SampleIndex,
                            Timestamp = sample.Timestamp,
                            Value = value,
                            ChannelNumber = channelNumber++
                        };
                        channelSampleList.Add(channelSample);
                    }
                    i++;
                });
            }

            var argument = new MlgOperationArgumentSamples { Place = _place, ChannelSamplelist = channelSampleList };
            MlgClientManager.Instance.Execute(argument);
        }

        public void SendPreBuffer(List<Channel> channels)
        {
            // Concatenates the channels' samples in channel order and sends nothing if all are
            // empty.
            var samplesToSend = new List<ChannelSample>();

            foreach (Channel ch in channels)
            {
                samplesToSend.AddRange(ch.Samples);
            }

            if (samplesToSend.Count > 0)
            {
                var argument = new MlgOperationArgumentSamples { Place = _place, ChannelSamplelist = samplesToSend };
                MlgClientManager.Instance.Execute(argument);
            }
        }

        protected override void Initialize()
        {
            if (_place == Places.Undefined)
            {
                // ThrowException always throws, so checks after a failed one are not reached.
                ThrowException("Measurement propagator is not properly initialized (Place is not set.).");
            }
            if (_channelNumber == null)
            {
                ThrowException("Measurement propagator is not properly initialized (channelnumbers).");
            }
        }

        public void SendMeasurementErrorToWirelessDisplay(Places place, byte pulseCount)
        {
            // Red and horn both get the Blinking state and pulseCount, with a one-second interval.
            var args = new MlgOperationArgumentAutomationDataPulsating();
            args.Place = place;
            args.Red = new MlgOperationArgumentAutomationDataPulsating.PulsatingInfo(OnOffState.Blinking, pulseCount);
            args.Horn = new MlgOperationArgumentAutomationDataPulsating.PulsatingInfo(OnOffState.Blinking, pulseCount);
            args.Interval = TimeSpan.FromSeconds(1);
            MlgClientManager.Instance.Execute(args);
        }

        public void SendGreenBlinkingToWirelessDisplay(Places place, OnOffState startState, byte pulseCount)
        {
            // Only green is set, from the caller's start state, with a half-second interval.
            var args = new MlgOperationArgumentAutomationDataPulsating();
            args.Place = place;
            args.Green = new MlgOperationArgumentAutomationDataPulsating.PulsatingInfo(startState, pulseCount);
            args.Interval = TimeSpan.FromMilliseconds(500);
            MlgClientManager.Instance.Execute(args);
        }

        public void SendQuikTapInfo(Places place, int? rowNumber, int? rowCounter, int? numberOfDrops)
        {
            // The nullable values are passed through as given, nulls included.
            var args = new MlgOperationArgumentQuikTapData();
            args.Place = place;
            args.RowNumber = rowNumber;
            args.RowCounter = rowCounter;
            args.NumberOfDrops = numberOfDrops;
            MlgClientManager.Instance.Execute(args);

        }
    }
}
