/*
 * Classifies the probe attached at one place from a stream of two-channel instrument samples and
 * turns each sample into an application sample for the probe type already detected. DoInternalWork
 * is the per-sample entry point. It keeps short resistance windows per channel to flag a dynamic
 * resistance change, maps each channel voltage to Open, ShortTC or InRange, and derives a probe
 * type from those. A type must repeat for a debounce count of samples before a detection or
 * release is raised. Detection deactivates the detector until SetProbeDetectorActive is called
 * again. Insulation and resistance readings come from the shared ResistanceBuffer and are reported
 * through events and MlgClientManager arguments.
 */
namespace Cynerix.MultilabGlobal.Service.Instrument.Component {
    using Clients.Classes;
    using Clients.InternalClients;
    using General.Argument;
    using General.Channel;
    using General.Enums;
    using General.Instrument;
    using General.Place;
    using General.Probe;
    using General.Sample;
    using General.State;
    using General.Status;
    using General.Utils;
    using Hardware.Components;
    using Hardware.Region.Classes;
    using Cynerix.iM2.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UserWarnings;

    /// <summary>
    /// Holds per-place detection state that is changed by DoInternalWork and the public control
    /// methods, all through plain fields with no locking.
    /// </summary>
    public class ProbeDetector {
        /// <summary>
        /// Rolling window of channel 0 resistances, trimmed to TChrHoldoff entries and cleared on
        /// invalid samples and on release.
        /// </summary>
        private readonly List<double> _channel0Values = new List<double>();

        private readonly List<double> _channel1Values = new List<double>();

        //Resistance calculation
        private ProbeType _previousProbeType;

        /// <summary>
        /// Counts successive samples that gave the same probe type; a detection or release is
        /// evaluated when it equals _stabilityDebounce.
        /// </summary>
        private int _stabilityCounter;
        /// <summary>
        /// Timestamp of the previous sample; -1 means none seen yet, so the first sample never
        /// triggers the gap reset.
        /// </summary>
        private long _previousTimeStamp = -1;

        //Insulation
        private double _currentInsulationValue = double.NaN;

        /// <summary>
        /// Last 10 samples seen while no probe was detected, kept as a rolling window.
        /// </summary>
        private readonly List<InstrumentSample> _samplesBeforeDetection = new List<InstrumentSample>();
        /// <summary>
        /// Samples collected after a detection; once it reaches 10, both buffers are transmitted
        /// and cleared.
        /// </summary>
        private readonly List<InstrumentSample> _samplesAfterDetection = new List<InstrumentSample>();

        /// <summary>
        /// NoProbe or Probe, set at detection, release, forced type change or from the status word
        /// in InitializeComponent.
        /// </summary>
        private ProbeDetectorState _state = ProbeDetectorState.NoProbe;
        /// <summary>
        /// Only while true does DoInternalWork compare types, debounce and raise detections or
        /// releases; classification and sample transmission run regardless.
        /// </summary>
        private bool _isActive;
        /// <summary>
        /// Set when the detector is reactivated because the instrument ignored the last probe,
        /// which lets ReStartEvaluationForDisabledApplications drop back to NoProbe.
        /// </summary>
        private bool _lastDetectedProbeIgnoredByInstrument;

        /// <summary>
        /// Counts stable NoProbe/Unknown samples in NoProbe state; an insulation check runs every
        /// 10th such sample.
        /// </summary>
        private int _insulationCheckCounter;
        private ulong _moduleId;

        /// <summary>
        /// Raised by FireProbeReleased; while set, each sample advances the delayed resistance
        /// registration.
        /// </summary>
        private bool _registerResistanceValuesAfterProbeRelease;
        /// <summary>
        /// Counts samples since release; registration happens on the call that finds it at 20.
        /// </summary>
        private int _resistanceDelayCounter;

        /// <summary>
        /// True once the after-detection buffers have been sent, so no further samples are
        /// collected until the state returns to NoProbe.
        /// </summary>
        private bool _logFired = false;

        /// <summary>
        /// Channel 0 carries a dynamic resistance flag, set either by two in-range resistance
        /// changes or from saved module history.
        /// </summary>
        private bool _ch0R50 = false;

        private bool _ch1R50 = false;

        /// <summary>
        /// Counts in-range resistance changes on channel 0; not reset on a miss, so the two hits
        /// need not be consecutive.
        /// </summary>
        private int _ch0R50StabilityCounter = 0;

        private int _ch1R50StabilityCounter = 0;

        /// <summary>
        /// Counts NoProbe samples since the channel 0 flag was set; it expires the flag after
        /// _detectDebounce + 10 samples.
        /// </summary>
        private int _ch0R50ValidCounter = 0;

        private int _ch1R50ValidCounter = 0;

        /// <summary>
        /// Saved channel history for the last connected module id, used once to seed the R50 flags.
        /// </summary>
        private ProbeModuleInformation _lastInformation = null;

        /// <summary>
        /// Makes the next DoInternalWork call apply _lastInformation to the R50 flags and then
        /// clear itself.
        /// </summary>
        private bool _newModuleConnected = false;

        public enum ProbeDetectionModes {
            Normal,
            QuikTapMode
        }

        public ProbeDetectionModes ProbeDetectionMode {
            get;
        }

        public delegate void ProbeIsDetectedEventHandler(Places place, ProbeDetector sender,
            ProbeType type, double lanceInsulationValue, List<double> resistanceValues, bool forcedByLevel2);

        public delegate void ProbeIsReleasedEventHandler(Places place, ProbeDetector sender);

        public delegate void ResistanceValuesRegisteredAfterProbeReleaseEventHandler(Places place,
            double lanceInsulationValue, double[] resistanceValues);

        public delegate void DoTransmitSampleEventHandler(Sample sample);

        public delegate void DoTransmitProbeDetectorBuffer(ProbeDetector sender, List<InstrumentSample> samplesBeforeDetection,
            List<InstrumentSample> samplesAfterDetection);

        public Places Place { get; set; } = Places.Place1;

        /// <summary>
        /// Absolute voltage above which a channel counts as Open; a negative voltage below its
        /// negative also counts.
        /// </summary>
        public double VOpenThreshold { get; set; }

        /// <summary>
        /// Absolute voltage below which a channel counts as ShortTC.
        /// </summary>
        public double VShortThreshold { get; set; }

        /// <summary>
        /// Shared buffer whose averaged resistances feed every insulation calculation here.
        /// </summary>
        private readonly ResistanceBuffer _resistanceBuffer;

        public int InsulationResistorZero { get; set; } = -1;

        public int InsulationResistorFullSpan { get; set; } = -1;

        private double _detectDebounce;
        /// <summary>
        /// Setting the debounce also resets the active stability threshold, so the new value
        /// applies to the next stability comparison.
        /// </summary>
        public double DetectDebounce {
            get { return _detectDebounce; }
            set {
                _detectDebounce = value;
                _stabilityDebounce = value;
            }
        }

        /// <summary>
        /// Length of each resistance window and the number of samples the dynamic change spans; no
        /// change is computed until a window is exactly this long.
        /// </summary>
        public int TChrHoldoff { get; set; }

        /// <summary>
        /// Upper limit for the dynamic resistance change, and also the upper limit for the live
        /// resistance when a flag counts toward classification.
        /// </summary>
        public double R50KidUL { get; set; }

        public double R50KidLL { get; set; }

        private double _stabilityDebounce;

        /// <summary>
        /// Type last detected, released or forced; CreateApplicationSample builds its values from
        /// this, not from the current sample's classification.
        /// </summary>
        public ProbeType DetectedProbeType { get; private set; }

        public event ProbeIsDetectedEventHandler ProbeDetected;

        public event ProbeIsReleasedEventHandler ProbeReleased;

        public event ResistanceValuesRegisteredAfterProbeReleaseEventHandler ResistanceValuesRegisteredAfterProbeRelease;

        public event DoTransmitSampleEventHandler TransmitSample;

        public event DoTransmitProbeDetectorBuffer TransmitProbeDetectorBuffer;

        public bool SlacEnabled { get; set; }

        public bool DiscardEMFForTemp { get; set; }

        public List<AppType> EnabledApplications { get; set; } = new List<AppType>();

        /// <summary>
        /// Stores the detection mode and the buffer used for insulation averaging; detection starts
        /// inactive and in NoProbe state.
        /// </summary>
        public ProbeDetector(ProbeDetectionModes probeDetectionMode, ResistanceBuffer resistanceBuffer) {
            ProbeDetectionMode = probeDetectionMode;
            _resistanceBuffer = resistanceBuffer;
        }

        /// <summary>
        /// Restores the state from the status word: the character 'N' in the probe type section
        /// means NoProbe, anything else means Probe.
        /// </summary>
        public void InitializeComponent() {
            _state = StatusWord.Instance.GetValue<char>(Place, StatusWord.ProbeTypeCharSection) == ProbeTypeChar.N.ToString()[0]
                ? ProbeDetectorState.NoProbe
                : ProbeDetectorState.Probe;
        }

        /// <summary>
        /// Returns to NoProbe without raising a release, so a probe the instrument ignored is
        /// detected again after the next stable run of samples.
        /// </summary>
        public void ReStartEvaluationForDisabledApplications() {
            if (_isActive && _state == ProbeDetectorState.Probe && _lastDetectedProbeIgnoredByInstrument) {
                _state = ProbeDetectorState.NoProbe;
            }
        }

        /// <summary>
        /// Performs a full release on outside request: events, R50 reset, cleared windows and
        /// reactivation. It does nothing unless a probe is currently detected.
        /// </summary>
        public void ProbeReleasedByExternalApplication() {
            if (_state == ProbeDetectorState.Probe) {
                FireProbeReleased();
                SetProbeDetectorActive();
                DetectedProbeType = ProbeType.NoProbe;
                _state = ProbeDetectorState.NoProbe;

                _channel0Values.Clear();
                _channel1Values.Clear();

                _ch0R50 = false; _ch0R50StabilityCounter = 0;
                _ch1R50 = false; _ch1R50StabilityCounter = 0;
            }
        }

        /// <summary>
        /// The argument records whether this reactivation follows a probe the instrument ignored.
        /// </summary>
        public void SetProbeDetectorActive(bool reActivatedDueToIgnoredProbe = false) {
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("Probe detector set to active on place {0}", Place.ToString()),
                CategorySource.Hardware, System.Diagnostics.TraceEventType.Information, PriorityFilter.ProbeDetection);
            _isActive = true;
            _lastDetectedProbeIgnoredByInstrument = reActivatedDueToIgnoredProbe;
        }

        public void SetProbeDetectorDeActive() {
            _isActive = false;
        }

        /// <summary>
        /// Raises the detection for the given type with an insulation value from the oldest
        /// buffered samples, then sends the detection to the operation manager. forcedByLevel2 only
        /// marks detections made by TriggerProbeTypeChange.
        /// </summary>
        private void FireProbeDetected(ProbeType type, bool forcedByLevel2 = false) {
            MlgLogger.Instance.WriteLogEntryAssync(GetType().Name + ".FireProbeDetected", CategorySource.Hardware,
                System.Diagnostics.TraceEventType.Information, PriorityFilter.Port1Lance);
            UserWarningManager.Instance.RemoveWarning(UserWarningType.NoProbe, Place);
            UserWarningManager.Instance.RemoveWarning(UserWarningType.ProbeTypeChanged, Place);

            SetProbeDetectorDeActive(); // to avoid being active when backwards communication is disturbed (= no deactivate command is received)
            _lastDetectedProbeIgnoredByInstrument = false;
            _stabilityDebounce = _detectDebounce;

            // Oldest samples are averaged, so the reading reflects the period before the probe
            // settled in.
            var resistances = _resistanceBuffer.GetAverageResistanceValues(ResistanceBuffer.BufferAveragingType.OldestSamples).ToList();
            var insulationValue = InsulationChecker.PerformInsulationCheck(resistances, InsulationResistorZero, InsulationResistorFullSpan);
            // The listener gets its own copy of the resistance list.
            ProbeDetected?.Invoke(Place, this, type, insulationValue, resistances.ToList(), forcedByLevel2);

            // Firing of internal Lance detected event message to OperationManager
            MlgOperationArgumentProbeDetected e = new MlgOperationArgumentProbeDetected()
            {
                Place = Place,
                ProbeType = type,
                ApplicationEnabled = SystemConfigurator.Instance.GetEnabledProbeTypes(Place).Contains(type),
                SystemIsOperational = SystemComponentStateManager.Current.GetCjState(Place) == SystemComponentState.Operational
            };
            MlgClientManager.Instance.Execute(e);
        }

        /// <summary>
        /// Sends before and after detection snapshots to TransmitProbeDetectorBuffer as new lists,
        /// so clearing the internal buffers below does not affect the receiver.
        /// </summary>
        private void FireProbeDetectionLogFull() {
            _logFired = true;
            // Buffers are sent only if both hold samples; they are cleared either way, so the next
            // detection collects its own 10 samples after detection.
            if (_samplesBeforeDetection.Count > 0 && _samplesAfterDetection.Count > 0) {
                if (TransmitProbeDetectorBuffer != null) {
                    List<InstrumentSample> beforeSamples = new List<InstrumentSample>();
                    beforeSamples.AddRange(_samplesBeforeDetection);

                    List<InstrumentSample> afterSamples = new List<InstrumentSample>();
                    afterSamples.AddRange(_samplesAfterDetection);

                    TransmitProbeDetectorBuffer(this, beforeSamples, afterSamples);
                }
            }

            _samplesAfterDetection.Clear();
            _samplesBeforeDetection.Clear();
        }

        /// <summary>
        /// Clears R50 and window state before raising the release, so a new detection starts from
        /// fresh channel history.
        /// </summary>
        private void FireProbeReleased() {
            _stabilityDebounce = _detectDebounce;
            _ch0R50 = false; _ch0R50StabilityCounter = 0;
            _ch1R50 = false; _ch1R50StabilityCounter = 0;

            _channel0Values.Clear();
            _channel1Values.Clear();
            ProbeReleased?.Invoke(Place, this);
            // Starts the delayed resistance registration, which completes 21 samples later in
            // PerformResistanceCheckAfterProbeRelease.
            _registerResistanceValuesAfterProbeRelease = true;

            // The release is sent as a NoProbe detection with the application and operational
            // flags set to true.
            MlgOperationArgumentProbeDetected e = new MlgOperationArgumentProbeDetected()
            {
                Place = Place,
                ProbeType = ProbeType.NoProbe,
                ApplicationEnabled = true,
                SystemIsOperational = true
            };
            MlgClientManager.Instance.Execute(e);

            UserWarningManager.Instance.RemoveWarning(UserWarningType.ProbeTypeChanged, Place);
            UserWarningManager.Instance.RemoveWarning(UserWarningType.ProbeReleased, Place);
            UserWarningManager.Instance.RemoveWarning(UserWarningType.LanceInsulationTooHigh, Place);
        }

        /// <summary>
        /// Only records the module; the saved flags are applied on the next DoInternalWork call,
        /// and the valid counters restart so any restored flag gets the full expiry period.
        /// </summary>
        public void ModuleIdConnected(ulong moduleId)
        {
            _ch0R50ValidCounter = 0;
            _ch1R50ValidCounter = 0;
            _newModuleConnected = true;
            _moduleId = moduleId;
            _lastInformation = ProbeModuleInformation.GetModuleInformation(moduleId);
        }
        /// <summary>
        /// Restores a channel's R50 flag when history marks it as detected and the live resistance
        /// lies within the 90% to 110% band of the last measured value, with the upper end capped
        /// at R50KidUL. Example: last 40, cap 100 gives band 36 to 44, so a live 42 restores the
        /// flag.
        /// </summary>
        private bool DetermineR50BasedOnModuleHistory(int channelNumber, InstrumentSample sample)
        {
            return sample.Values.Count >= channelNumber && _lastInformation.ChannelInformation.ContainsKey(channelNumber) && 
            ( _lastInformation.ChannelInformation[channelNumber].DynamicR50Detected && 
            sample.Values[channelNumber].Resistance >= 0.9 * _lastInformation.ChannelInformation[channelNumber].LastMeasuredResistance && 
            sample.Values[channelNumber].Resistance <= Math.Min(1.1 * _lastInformation.ChannelInformation[channelNumber].LastMeasuredResistance, R50KidUL));
        }

        /// <summary>
        /// Processes one sample in fixed order: invalid-value reset, module history, log buffers,
        /// resistance windows and R50 flags, classification, gap reset, delayed release
        /// registration, debounced state change and, last, transmission. The order matters because
        /// classification uses the R50 flags updated earlier in the same call.
        /// </summary>
        public void DoInternalWork(InstrumentSample sample) {
            // Exactly two channel values are required; anything else throws, reported as
            // ArgumentNullException even for a wrong count.
            if (sample == null || sample.Values == null || sample.Values.Count != 2) { throw new ArgumentNullException("sample"); }

            //CalculateProbeType probe type also when disabled!
            foreach (var channelValue in sample.Values) {
                // One invalid channel discards both windows, so the dynamic change can only be
                // computed again after TChrHoldoff new samples.
                if (!channelValue.IsValid) {
                    _stabilityCounter = 0; //also reset counter
                    _channel0Values.Clear();
                    _channel1Values.Clear();
                    break;
                }
            }

            // Runs only once per ModuleIdConnected call, on the next sample after it.
            if ((_lastInformation != null) && (_newModuleConnected)) {
                _ch0R50 = DetermineR50BasedOnModuleHistory(0, sample);
                _ch1R50 = DetermineR50BasedOnModuleHistory(1, sample);
                _newModuleConnected = false;
            }

            // While no probe is present, the pre-detection log is re-armed and keeps only the
            // latest 10 samples.
            if (_state == ProbeDetectorState.NoProbe) {
                _logFired = false;
                _samplesBeforeDetection.Add(sample);
                if (_samplesBeforeDetection.Count > 10) {
                    _samplesBeforeDetection.RemoveAt(0);
                }
            } else {
                // After detection the 10th collected sample triggers transmission; later samples
                // are ignored until the state returns to NoProbe.
                if (!_logFired) {
                    _samplesAfterDetection.Add(sample);
                    if (_samplesAfterDetection.Count == 10) {
                        FireProbeDetectionLogFull();
                    }
                }
            }

            // The window keeps at most TChrHoldoff values, dropping the oldest; with TChrHoldoff 0
            // it never holds a value.
            _channel0Values.Add(sample.Values[0].Resistance);

            if (_channel0Values.Count > TChrHoldoff) {
                _channel0Values.RemoveAt(0);
            }

            _channel1Values.Add(sample.Values[1].Resistance);

            if (_channel1Values.Count > TChrHoldoff) {
                _channel1Values.RemoveAt(0);
            }

            //Get status based on voltage
            ChannelStatus channel0Status = GetChannelStatus(sample.Values[0].Voltage);

            //calculate dynetec resistors
            if (!_ch0R50) {
                // NaN until the window is full; NaN fails both range comparisons, so it never
                // counts toward the flag.
                double value = CalculateDynamicResistanceChange(_channel0Values);

                // Hits accumulate while the flag is off; the second hit sets the flag and restarts
                // both counters.
                if (IsR50KFlag(value)) {
                    _ch0R50StabilityCounter++;
                }

                if (_ch0R50StabilityCounter >= 2) {
                    _ch0R50 = true;
                    _ch0R50ValidCounter = 0;
                    _ch0R50StabilityCounter = 0;
                }
            }
            else {
                // A set flag expires only while no probe is detected. Example: DetectDebounce 5
                // clears it on the 15th NoProbe sample.
                if (_state == ProbeDetectorState.NoProbe) {
                    _ch0R50ValidCounter++;
                    if (_ch0R50ValidCounter >= _detectDebounce+10) {
                        _ch0R50 = false;
                    }
                }
            }

                // Channel 1 follows the same flagging and expiry rules as channel 0 with its own
                // counters.
                ChannelStatus channel1Status = GetChannelStatus(sample.Values[1].Voltage);

                if (!_ch1R50) {
                    double value = CalculateDynamicResistanceChange(_channel1Values);

                    if (IsR50KFlag(value)) {
                        _ch1R50StabilityCounter++;
                    }

                    if (_ch1R50StabilityCounter >= 2) {
                        _ch1R50 = true;
                        _ch1R50ValidCounter = 0;
                        _ch1R50StabilityCounter = 0;
                    }
                }
                else {
                    if (_state == ProbeDetectorState.NoProbe)
                    {
                        _ch1R50ValidCounter++;
                        if (_ch1R50ValidCounter >= _detectDebounce+10)
                        {
                            _ch1R50 = false;
                        }
                    }
                }

            //Get cjunction type
            ProbeType type = CalculateProbeType(channel0Status, channel1Status,
                _ch0R50 && sample.Values[0].Resistance <= R50KidUL && _state == ProbeDetectorState.NoProbe, 
                _ch1R50 && sample.Values[1].Resistance <= R50KidUL && _state == ProbeDetectorState.NoProbe,
                SlacEnabled,
                DiscardEMFForTemp,
                EnabledApplications);

            // A gap over 15 ms between samples, measured in TimeSpan ticks, restarts the stability
            // count, so a type must be stable over unbroken data.
            if (_previousTimeStamp != -1 && Math.Abs(sample.Timestamp - _previousTimeStamp) > TimeSpan.FromMilliseconds(15).Ticks) {
                _stabilityCounter = 0;
            }

            _previousTimeStamp = sample.Timestamp;

            // resistances registration after probe release and also insulation recalculation after probe release
            if (_registerResistanceValuesAfterProbeRelease) {
                // Runs before the release check below, so a release raised in this call starts
                // counting on the next sample.
                PerformResistanceCheckAfterProbeRelease();
            }

            // _previousProbeType is updated only inside this block, so after reactivation the
            // first sample is compared with the type seen before deactivation.
            if (_isActive) {
                // A type change restarts debouncing; only equal consecutive types advance the
                // counter.
                if (type == _previousProbeType) {
                    #region insulation checking
                    // Insulation is checked only while the place looks empty and no probe is
                    // detected.
                    if (type == ProbeType.NoProbe || type == ProbeType.Unknown) {
                        if (_state == ProbeDetectorState.NoProbe) {
                            _insulationCheckCounter++;
                            if (_insulationCheckCounter >= 10) {
                                PerformInsulationCheck(sample);
                                _insulationCheckCounter = 0;
                            }
                        }
                    }
                    #endregion
                    _stabilityCounter++;
                    // An exact match fires once, and the counter is reset right after, so a steady
                    // type is re-evaluated every _stabilityDebounce samples.
                    if (_stabilityCounter == _stabilityDebounce) {
                        // Unknown never changes state; it only restarts the count.
                        if (type != ProbeType.Unknown) {
                            #region changed lance Detection
                            // On a stable reading in NoProbe state, the channel flags and
                            // resistances are saved for a known module, including when the stable
                            // type is NoProbe.
                            if (_state == ProbeDetectorState.NoProbe) {
                                if (_moduleId != 0) {
                                    ProbeModuleInformation.SaveModuleInformation(_moduleId, new ProbeModuleInformation.ChannelResistanceInformation[] { new ProbeModuleInformation.ChannelResistanceInformation { DynamicR50Detected = _ch0R50, LastMeasuredResistance = sample.Values[0].Resistance },
                                                                  new ProbeModuleInformation.ChannelResistanceInformation { DynamicR50Detected = _ch1R50, LastMeasuredResistance = sample.Values[1].Resistance }});
                                }
                                // A stable NoProbe in NoProbe state saves history but raises
                                // nothing.
                                if (type != ProbeType.NoProbe) {
                                    _state = ProbeDetectorState.Probe;
                                    DetectedProbeType = type;
                                    FireProbeDetected(DetectedProbeType);
                                }
                            } else {
                                // While a probe is detected, only a stable NoProbe releases it; a
                                // stable different type is logged and the old type kept.
                                if (type == ProbeType.NoProbe) {
                                    _state = ProbeDetectorState.NoProbe;
                                    DetectedProbeType = ProbeType.NoProbe;
                                    FireProbeReleased();
                                } else if (type != DetectedProbeType) {
                                    MlgLogger.Instance.WriteLogEntryAssync(string.Format("ProbeDetector found probe {0} while detected probe is {1}. No probe released raised.",
                                        type.ToString(), DetectedProbeType.ToString()), CategorySource.Port1, System.Diagnostics.TraceEventType.Information, PriorityFilter.Port1Lance);
                                }
                            }
                            #endregion
                        }

                        _stabilityCounter = 0;
                    }
                } else {
                    _stabilityCounter = 0;
                }
                _previousProbeType = type;
            }

            // transmit sample when IsActive == false as well
            if (TransmitSample != null) {
                // create sample for applications
                Sample appSample = CreateApplicationSample(sample);
                // Types without a case in CreateApplicationSample yield no values, so nothing is
                // transmitted, even if nested samples were converted.
                if (appSample.Values.Count > 0) {
                    TransmitSample(appSample);
                }
            }
        }

        /// <summary>
        /// Open is tested first, so a voltage beyond VOpenThreshold is Open even if thresholds
        /// overlap. Example: VOpen 1.0, VShort 0.01; 0.005 gives ShortTC, 0.5 gives InRange, -1.2
        /// gives Open, and exactly 1.0 gives InRange.
        /// </summary>
        private ChannelStatus GetChannelStatus(double value)
        {
            if (value > VOpenThreshold || value < -VOpenThreshold)
            {
                return ChannelStatus.Open;
            }
            else if (value < VShortThreshold && value > -VShortThreshold)
            {
                return ChannelStatus.ShortTC;
            }
            return ChannelStatus.InRange;
        }

        /// <summary>
        /// Compares the newest and oldest resistance in a full window.
        /// </summary>
        private double CalculateDynamicResistanceChange(List<double> channelValues)
        {
            if (channelValues.Count == TChrHoldoff)
            {
                // The result is the resistance that, placed in parallel with the oldest value,
                // gives the newest value. Example: oldest 100, newest 50: 1 / (0.02 - 0.01) = 100.
                // Equal values divide by zero and give infinity, which fails the range test.
                return (1 / (1 / channelValues[TChrHoldoff - 1] - 1 / channelValues[0]));
            }
            return double.NaN;
        }

        /// <summary>
        /// Inclusive range test; NaN always fails it.
        /// </summary>
        private bool IsR50KFlag(double dynamicResistanceChange)
        {
            return R50KidUL >= dynamicResistanceChange && dynamicResistanceChange >= R50KidLL;
        }

        /// <summary>
        /// Rules are tried in order and the first match wins, so Temperature takes precedence over
        /// CeloxSlac and Taptip when channel 0 is shorted. The R50 arguments are true only in
        /// NoProbe state with the live resistance at or below R50KidUL.
        /// </summary>
        private static ProbeType CalculateProbeType(ChannelStatus channel0Status, ChannelStatus channel1Status, bool channel0R50K, bool channel1R50K, bool slacEnabled,
            bool discardEmfForTemp, List<AppType> enabledApplications) {
            //channel 0 = temp, channel 1 = emf(ish)
            if (channel0Status == ChannelStatus.ShortTC) {
                // With discardEmfForTemp set and DDL enabled, a shorted channel 0 gives
                // Temperature whatever channel 1 reads, unless channel 1 carries the R50 flag.
                if ((!discardEmfForTemp && channel1Status == ChannelStatus.Open) || (discardEmfForTemp && enabledApplications.Contains(AppType.DDL))) {
                    //check if pt1000_r50k
                    if (!channel1R50K) {
                        return ProbeType.Temperature;
                    }
                }
            }

            // ReSharper disable once RedundantBoolCompare -> equality removes readability
            if (channel0Status == ChannelStatus.ShortTC & channel1R50K == true) {
                //pt1000_emf
                return ProbeType.CeloxSlac;
            }

            // Reached with both channels shorted only when the Temperature rule did not apply and
            // channel 1 has no R50 flag.
            if (channel0Status == ChannelStatus.ShortTC && channel1Status == ChannelStatus.ShortTC) {
                return ProbeType.Taptip;
            }

            // ReSharper disable once RedundantBoolCompare
            if (channel1Status == ChannelStatus.Open & channel0R50K == true) {
                //  CELOX Lance port
                return ProbeType.Ddl;
            }

            // Example: channel 0 Open, channel 1 ShortTC gives EconOCarb, unless channel 0 carries
            // the R50 flag with channel 1 Open, which matches Ddl first.
            if (channel0Status == ChannelStatus.Open && channel1Status == ChannelStatus.ShortTC) {
                return ProbeType.EconOCarb;
            }

            // Both channels Open without R50 flags is the only combination that reports an empty
            // place.
            if (channel0Status == ChannelStatus.Open && channel1Status == ChannelStatus.Open) {
                //Release probe
                return ProbeType.NoProbe;
            }

            //Unknown probe
            return ProbeType.Unknown;
        }

        /// <summary>
        /// Maps each channel to typed sample values according to DetectedProbeType, and recurses
        /// into nested samples with the same type.
        /// </summary>
        private Sample CreateApplicationSample(InstrumentSample sample) {
            Sample appSample = new Sample
            {
                Timestamp = sample.Timestamp
            };

            // Each case fixes the order of values in the application sample; receivers may depend
            // on that order.
            switch (DetectedProbeType) {
                case ProbeType.Celox:
                case ProbeType.Temperature:
                    TmpSampleValue tmpValue = (TmpSampleValue)SampleValue.NewInstance(ChannelType.Tmp);
                    tmpValue.Voltage = sample.Values[0].Voltage;
                    tmpValue.Value = sample.Values[0].Temperature;
                    tmpValue.VoltageValue = sample.Values[0].Voltage;
                    tmpValue.CalculateState(sample.Values[0].Temperature);
                    tmpValue.ChannelIsValid = sample.Values[0].IsValid;
                    appSample.Values.Add(tmpValue);

                    EmfSampleValue emfValue = (EmfSampleValue)SampleValue.NewInstance(ChannelType.Emf);
                    // The Int32.MaxValue marker, scaled to volts like any voltage, is passed on
                    // as Int32.MaxValue; other voltages are multiplied by 1000.
                    emfValue.Value = sample.Values[1].Voltage == Int32.MaxValue / Math.Pow(10, 8) ? Int32.MaxValue : sample.Values[1].Voltage*1000;
                    emfValue.VoltageValue = sample.Values[1].Voltage;
                    emfValue.ChannelIsValid = sample.Values[1].IsValid;
                    appSample.Values.Add(emfValue);
                    if (sample.LancePosition != null) {
                        LancePositionSampleValue lanceSampleValue = (LancePositionSampleValue)SampleValue.NewInstance(ChannelType.LancePosition);
                        lanceSampleValue.Value = sample.LancePosition.Position;
                        lanceSampleValue.State = sample.LancePosition.State;
                        lanceSampleValue.TimeStamp = sample.LancePosition.Timestamp;
                        lanceSampleValue.ChannelIsValid = true;
                        appSample.Values.Add(lanceSampleValue);
                    }
                    break;
                // Unlike Celox, no temperature state is calculated, no lance position is added,
                // and EMF comes before temperature.
                case ProbeType.CeloxSlac:
                    TmpSampleValue slacTmpValue = (TmpSampleValue)SampleValue.NewInstance(ChannelType.Tmp);
                    slacTmpValue.Voltage = sample.Values[0].Voltage;
                    slacTmpValue.Value = sample.Values[0].Temperature;
                    slacTmpValue.VoltageValue = sample.Values[0].Voltage;
                    slacTmpValue.ChannelIsValid = sample.Values[0].IsValid;

                    EmfSampleValue slacEmfValue = (EmfSampleValue)SampleValue.NewInstance(ChannelType.Emf);
                    // Uses the same marker handling as the Celox case.
                    slacEmfValue.Value = sample.Values[1].Voltage == Int32.MaxValue / Math.Pow(10, 8) ? Int32.MaxValue : sample.Values[1].Voltage*1000;
                    slacEmfValue.VoltageValue = sample.Values[1].Voltage;
                    slacEmfValue.ChannelIsValid = sample.Values[1].IsValid;
                    appSample.Values.Add(slacEmfValue);
                    appSample.Values.Add(slacTmpValue);

                    break;
                // Channel 0 supplies current and channel 1 voltage; both are marked valid without
                // checking the instrument flags.
                case ProbeType.Ddl:
                    DdlSampleValue currentValue = (DdlSampleValue)SampleValue.NewInstance(ChannelType.Ddl);
                    currentValue.Value = sample.Values[0].Current;
                    currentValue.Voltage = sample.Values[0].Voltage;
                    currentValue.VoltageValue = sample.Values[0].Voltage;
                    currentValue.ChannelIsValid = true;

                    DdlSampleValue mainSensorValue = (DdlSampleValue)SampleValue.NewInstance(ChannelType.Ddl);
                    mainSensorValue.Value = sample.Values[1].Voltage;
                    mainSensorValue.Voltage = sample.Values[1].Voltage;
                    mainSensorValue.VoltageValue = sample.Values[1].Voltage;
                    mainSensorValue.ChannelIsValid = true;

                    appSample.Values.Add(currentValue);
                    appSample.Values.Add(mainSensorValue);

                    if (sample.LancePosition != null) {
                        LancePositionSampleValue lanceSampleValue = (LancePositionSampleValue)SampleValue.NewInstance(ChannelType.LancePosition);
                        lanceSampleValue.Value = sample.LancePosition.Position;
                        lanceSampleValue.State = sample.LancePosition.State;
                        lanceSampleValue.TimeStamp = sample.LancePosition.Timestamp;
                        lanceSampleValue.ChannelIsValid = true;
                        appSample.Values.Add(lanceSampleValue);
                    }
                    break;
                case ProbeType.Taptip:

                    TmpSampleValue taptipChannel0Value = (TmpSampleValue)SampleValue.NewInstance(ChannelType.Tmp);
                    taptipChannel0Value.Voltage = sample.Values[0].Voltage;
                    taptipChannel0Value.Value = sample.Values[0].Temperature;
                    taptipChannel0Value.VoltageValue = sample.Values[0].Voltage;
                    taptipChannel0Value.CalculateState(sample.Values[0].Temperature);
                    taptipChannel0Value.ChannelIsValid = sample.Values[0].IsValid;

                    TmpSampleValue taptipChannel1Value = (TmpSampleValue)SampleValue.NewInstance(ChannelType.Tmp);
                    taptipChannel1Value.Voltage = sample.Values[1].Voltage;
                    taptipChannel1Value.Value = sample.Values[1].Temperature;
                    taptipChannel1Value.VoltageValue = sample.Values[1].Voltage;
                    taptipChannel1Value.CalculateState(sample.Values[1].Temperature);
                    taptipChannel1Value.ChannelIsValid = sample.Values[1].IsValid;

                    appSample.Values.Add(taptipChannel0Value);
                    appSample.Values.Add(taptipChannel1Value);

                    if (sample.LancePosition != null) {
                        LancePositionSampleValue lanceSampleValue = (LancePositionSampleValue)SampleValue.NewInstance(ChannelType.LancePosition);
                        lanceSampleValue.Value = sample.LancePosition.Position;
                        lanceSampleValue.State = sample.LancePosition.State;
                        lanceSampleValue.TimeStamp = sample.LancePosition.Timestamp;
                        lanceSampleValue.ChannelIsValid = true;
                        appSample.Values.Add(lanceSampleValue);
                    }
                    break;

                // No lance position is added for this type.
                case ProbeType.EconOCarb:
                    TmpSampleValue econOCarbChannel0Value = (TmpSampleValue)SampleValue.NewInstance(ChannelType.Tmp);
                    econOCarbChannel0Value.Voltage = sample.Values[0].Voltage;
                    econOCarbChannel0Value.Value = sample.Values[0].Temperature;
                    econOCarbChannel0Value.VoltageValue = sample.Values[0].Voltage;
                    econOCarbChannel0Value.CalculateState(sample.Values[0].Temperature);
                    econOCarbChannel0Value.ChannelIsValid = sample.Values[0].IsValid;

                    TmpSampleValue econOCarbChannel1Value = (TmpSampleValue)SampleValue.NewInstance(ChannelType.Tmp);
                    econOCarbChannel1Value.Voltage = sample.Values[1].Voltage;
                    econOCarbChannel1Value.Value = sample.Values[1].Temperature;
                    econOCarbChannel1Value.VoltageValue = sample.Values[1].Voltage;
                    econOCarbChannel1Value.CalculateState(sample.Values[1].Temperature);
                    econOCarbChannel1Value.ChannelIsValid = sample.Values[1].IsValid;

                    // Channel 1 is added before channel 0.
                    appSample.Values.Add(econOCarbChannel1Value);
                    appSample.Values.Add(econOCarbChannel0Value);
                    break;
                // Unmatched types, including NoProbe and Unknown, add no values, though Samples is
                // still filled below.
                default:
                    break;
            }
            // Nested samples become nested application samples; an absent list gives an empty
            // array, not null.
            List<Sample> buffer = new List<Sample>();
            if (sample.Samples != null) {
                foreach (InstrumentSample current in sample.Samples) {
                    buffer.Add(CreateApplicationSample(current));
                }
            }
            appSample.Samples = buffer.ToArray();
            return appSample;
        }

       /// <summary>
       /// Averages the most recent buffered samples, keeps the result and reports it with those
       /// resistances to the client manager.
       /// </summary>
       private void PerformInsulationCheck(InstrumentSample sample) {
            List<double> resistances = _resistanceBuffer.GetAverageResistanceValues(ResistanceBuffer.BufferAveragingType.MostRecentSamples).ToList();
            _currentInsulationValue = InsulationChecker.PerformInsulationCheck(resistances, InsulationResistorZero, InsulationResistorFullSpan);
            MlgOperationArgumentLanceInsulation e = new MlgOperationArgumentLanceInsulation()
            {
                Place = Place,
                InsulationPercentage = _currentInsulationValue,
                PlaceChannelResistances = resistances,
                InsulationResistorZero = InsulationResistorZero
            };

            MlgClientManager.Instance.Execute(e);
        }

        /// <summary>
        /// Waits 20 samples after the flag is set, then registers on the next call. Example: a
        /// release at sample N reports at sample N + 21.
        /// </summary>
        private void PerformResistanceCheckAfterProbeRelease() {
            if (_resistanceDelayCounter == 20) {
                // Oldest samples are used here too, as in FireProbeDetected.
                var resistances = _resistanceBuffer.GetAverageResistanceValues(ResistanceBuffer.BufferAveragingType.OldestSamples);
                var insulationValue = InsulationChecker.PerformInsulationCheck(resistances.ToList(), InsulationResistorZero, InsulationResistorFullSpan);
                ResistanceValuesRegisteredAfterProbeRelease?.Invoke(Place, insulationValue, resistances);

                _registerResistanceValuesAfterProbeRelease = false;
                _resistanceDelayCounter = 0;
            } else {
                _resistanceDelayCounter++;
            }
        }

        /// <summary>
        /// Forces Probe state and raises a detection for the given type immediately, without
        /// debounce or classification, and deactivates the detector like any detection.
        /// </summary>
        public void TriggerProbeTypeChange(ProbeType probeType) {
            DetectedProbeType = probeType;
            _state = ProbeDetectorState.Probe;
            FireProbeDetected(probeType, forcedByLevel2: true);
        }
    }
}
