/*
 * Drives the two-channel Celox measurement phase of a state machine, where each event handler
 * returns the next CeloxState: either this instance or a new probe-removal state. On entry it sets
 * up analyzers, the probe type and the maximum measurement timer, and tells clients the display
 * name, application type and detected probe. Two flags record whether channel 0 and channel 1 have
 * an evaluated result. EvaluationFound sets these flags from outside, while timer expiry and
 * interruptions pick a fallback result from that channel's four quality signal analyzers. Once
 * both flags are set, the bath-level EMF setting decides which follow-up state comes next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.CeloxApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.CeloxApplication.State
{
	[CLSCompliant(false)]
	public class MeasuringTwoChannelsState : CeloxState
	{
		#region Constructor

			public MeasuringTwoChannelsState(CeloxApplication.Application.CeloxApplication application)
			    : base(application)
			{
			}
		#endregion

		#region protected/private fields

		    /// <summary>
		    /// Set once channel 0 has a result, whether reported through EvaluationFound or chosen
		    /// from the primary analyzers. Both flags start false on each new instance and are
		    /// never cleared here.
		    /// </summary>
		    private bool _firstChannelEvaluationFound;
			private bool _secondChannelEvaluationFound;

			/// <summary>
			/// Derived from the preset-mode parameter in OnEnterState and used only there to notify
			/// clients.
			/// </summary>
			private TelegramApplicationType _currentApplicationType;

		#endregion

		#region Public members

		    public override void OnEnterState()
			{
			    // Preset mode 8 leaves the second-channel delay analyzer inactive; every other
			    // mode activates it.
			    if (Application.CeloxPresetMode != 8)
				{
				    Application.SignalAnalyzerSecondChannelDelay.Activate();
			    }
                Application.Probe = ProbeType.Celox;

				Application.MeasurementData.ApplicationDisplayName = SystemConfigurator.Instance.GetParameterValue<string>(Application.Place, ParameterName.CeloxApplicationDisplayName);

				var applicationDisplayNameChanged = new MlgOperationArgumentApplicationDisplayNameChanged
				{
					Place = Application.Place,
					ApplicationDisplayName = Application.MeasurementData.ApplicationDisplayName,
				};
				MlgClientManager.Instance.Execute(applicationDisplayNameChanged);

				// The preset mode is read as an int and converted, so clients are told the
				// application type that matches the configured preset.
				var defaultApplicationType = SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.CeloxParameterPresetMode);
			    _currentApplicationType = CeloxApplicationTypeHelper.ConvertToTelegramApplicationType(defaultApplicationType);

                MlgClientManager.Instance.Execute(new MlgOperationArgumentTelegramApplicationType
                {
                    Place = Application.Place,
                    CurrentApplicationType = _currentApplicationType
                });

				var argumentProbeDetected = new MlgOperationArgumentProbeDetected
				{
					Place = Application.Place,
					ProbeType = Application.Probe,
					ApplicationEnabled = true,
					SystemIsOperational = true
				};

				MlgClientManager.Instance.Execute(argumentProbeDetected);
			

				// The timer's duration is the application's Celox-specific maximum measurement
				// time.
				Application.MaxMeasurementTimer.NumberOfSeconds = Application.MaxCeloxMeasurementTime;

                // The hot-metal proportional time analyzer is activated only when this per-place
                // parameter is true.
                if (SystemConfigurator.Instance.GetParameterValue<bool>(Application.Place, ParameterName.HotMetalMaxMeasurementProportionalTimeEnabled))
			    {
			        Application.HotMetalMeasurementTimeAnalyzer.Activate();
			    }
            }

			/// <summary>
			/// On timeout, any channel still lacking a usable result gets the best available
			/// analyzer result. The state then moves to the follow-up path only if both channels
			/// now have results, and otherwise goes straight to probe removal.
			/// </summary>
			public override CeloxState MaximumMeasurementTimerExpired()
			{
				MlgLogger.Instance.WriteLogEntryAssync(string.Format("Place {0} MaximumMeasurementTimerExpired in {1}", Application.Place, this),
				    CategorySource.Application, TraceEventType.Information);

				if (Application.MeasurementData.Channels.Count > 0)
				{
				    // Only results whose quality is not Undefined are counted, so a channel
				    // holding nothing but Undefined results still gets a fallback.
				    if (Application.MeasurementData.Channels[0].EvaluatedResults.Count(r => r.Quality != EvaluatedResultQuality.Undefined) == 0)
				    {
				        var results = new List<EvaluatedResult>
				        {
				            Application.QualityOneSignalAnalyzerPrimaryChannel.EvaluatedResult,
				            Application.QualityTwoSignalAnalyzerPrimaryChannel.EvaluatedResult,
				            Application.QualityThreeSignalAnalyzerPrimaryChannel.EvaluatedResult,
				            Application.QualityFourSignalAnalyzerPrimaryChannel.EvaluatedResult
				        }.Where(r => r != null && r.Quality != EvaluatedResultQuality.Undefined);
				        // OrderBy is ascending, so the candidate whose Quality sorts lowest wins.
				        // For example, if analyzers one and three are null and two and four hold
				        // results, the one of those two with the lower Quality is taken. If all
				        // four are null or Undefined, nothing is set and the flag stays false.
				        var detailedEvaluatedResult = results.OrderBy(r => r.Quality).FirstOrDefault();

				        if (detailedEvaluatedResult != null)
				        {
				            SetEvaluationChannelOne(detailedEvaluatedResult);
				        }
				    }
				    // Unlike channel 0, the second channel falls back only when it has no results
				    // at all, and Undefined candidates are not filtered out.
				    if (Application.MeasurementData.Channels[1].EvaluatedResults.Count == 0)
				    {
				        var results = new List<EvaluatedResult>
				        {
				            Application.QualityOneSignalAnalyzerSecondaryChannel.EvaluatedResult,
				            Application.QualityTwoSignalAnalyzerSecondaryChannel.EvaluatedResult,
				            Application.QualityThreeSignalAnalyzerSecondaryChannel.EvaluatedResult,
				            Application.QualityFourSignalAnalyzerSecondaryChannel.EvaluatedResult
				        }.Where(r => r != null);
				        var detailedEvaluatedResult = results.OrderBy(r => r.Quality).FirstOrDefault();

				        if (detailedEvaluatedResult != null)
				        {
				            SetEvaluationChannelTwo(detailedEvaluatedResult);
				        }
				    }
				}

				// Both flags can come either from earlier EvaluationFound calls or from the
				// fallbacks just above.
				if (_firstChannelEvaluationFound && _secondChannelEvaluationFound)
				{
				    return DetermineProceedToBathLevelEmfState();
				}

				return new WaitingProbeRemovalState(Application);
			}
		    
			/// <summary>
			/// Only the non-EMF path deactivates the max measurement timer; with bath-level EMF
			/// enabled, the timer keeps running into WaitingProbeRemovalStateAndDetectBathLevelEmf.
			/// </summary>
			private WaitingProbeRemovalStatebase DetermineProceedToBathLevelEmfState()
			{
			    if (Application.BathLevelEmfEnabled)
			    {
					return new WaitingProbeRemovalStateAndDetectBathLevelEmf(Application);
			    }
				Application.MaxMeasurementTimer.Deactivate(); // switch off max measurement timer beforehand, hopefully no more measurement is already initiated
				return new WaitingProbeRemovalState(Application);
			}

			/// <summary>
			/// Channel numbers other than 0 and 1 set no flag. In a fixed measurement the state
			/// never changes here, so this instance stays until the timer or an error handler moves
			/// on.
			/// </summary>
			public override CeloxState EvaluationFound(int channelNumber)
			{
			    MlgLogger.Instance.WriteLogEntryAssync(string.Format("Place {0} EvaluationFound in {1}", Application.Place, this),
			        CategorySource.Application, TraceEventType.Information);

			    if (channelNumber == 0) // 1st channel
			    {
			        _firstChannelEvaluationFound = true;
			    }
			    if (channelNumber == 1) // 2nd channel
			    {
			        _secondChannelEvaluationFound = true;
			    }
			    if (!Application.FixedMeasurement)
			    {
			        // A wire break combined with a second-channel result ends the measurement
			        // without waiting for channel 0 and skips the bath-level EMF path.
			        if (Application.MeasurementData.MeasurementErrorCode == ErrorCode.WIRE_BREAK && _secondChannelEvaluationFound)
			        {
			            Application.MaxMeasurementTimer.Deactivate(); // switch off max measurement timer beforehand, hopefully no more measurement is already initiated
			            return new WaitingProbeRemovalState(Application);
			        }
			        if (_firstChannelEvaluationFound && _secondChannelEvaluationFound)
			        {
			            return DetermineProceedToBathLevelEmfState();
			        }
			    }
			    return this;
			}

			/// <summary>
			/// Records the result under its own ChannelNumber, adds it to the calculator, sends it
			/// out and creates a plateau marker; the flag is set before these calls.
			/// </summary>
			private void SetEvaluationChannelOne(EvaluatedResult result)
			{
			    MlgLogger.Instance.WriteLogEntryAssync(string.Format("Place {0} SetEvaluationChannelOne in {1}", Application.Place, this),
			        CategorySource.Application, TraceEventType.Information);

				_firstChannelEvaluationFound = true;
				Application.MeasurementData.AddEvaluatedResultToChannel(result.ChannelNumber, result);
				Application.Calculator.EvaluatedResults.Add(result);
				Application.Propagator.SendEvaluatedResult(result);

				Application.CreatePlateauMarkerResult(result);
			}

			private void SetEvaluationChannelTwo(EvaluatedResult result)
			{
			    MlgLogger.Instance.WriteLogEntryAssync(string.Format("Place {0} SetEvaluationChannelTwo in {1}", Application.Place, this),
			        CategorySource.Application, TraceEventType.Information);

				_secondChannelEvaluationFound = true;
			    // Channel-two results are added through the Recorder rather than MeasurementData.
			    Application.Recorder.AddEvaluatedResultToChannel(result.ChannelNumber, result);
				Application.Calculator.EvaluatedResults.Add(result);
				Application.Propagator.SendEvaluatedResult(result);
				Application.CreatePlateauMarkerResult(result);
			}

			/// <summary>
			/// A channel 0 wire break is handled as an interruption that carries WIRE_BREAK.
			/// </summary>
			public override CeloxState WireBreakChannel0()
			{
			    MlgLogger.Instance.WriteLogEntryAssync(string.Format("Place {0} WireBreakChannel0 in {1}", Application.Place, this),
			        CategorySource.Application, TraceEventType.Information);


			    return InterruptMeasurement(ErrorCode.WIRE_BREAK);
			}


			public override CeloxState CjcFailure()
			{
			    MlgLogger.Instance.WriteLogEntryAssync(string.Format("Place {0} CjcFailure in {1}", Application.Place, this),
			        CategorySource.Application, TraceEventType.Information);

			    return InterruptMeasurement(ErrorCode.NO_CJC);
			}

		    /// <summary>
		    /// Stops the four primary analyzers, then tries to rescue a channel 0 result from them
		    /// before reporting errorCode. For example, after a CJC failure with no evaluation yet,
		    /// if analyzer two holds a result it is recorded and no error is sent. If all four are
		    /// null, NO_CJC is stored on the measurement and on channel 0 and then propagated.
		    /// </summary>
		    private CeloxState InterruptMeasurement(ErrorCode errorCode)
		    {
				// Each primary analyzer is told the measurement is done before it is deactivated,
				// and their EvaluatedResult values are read only after both steps.
				Application.QualityOneSignalAnalyzerPrimaryChannel.MeasurementIsDone();
				Application.QualityTwoSignalAnalyzerPrimaryChannel.MeasurementIsDone();
				Application.QualityThreeSignalAnalyzerPrimaryChannel.MeasurementIsDone();
                Application.QualityFourSignalAnalyzerPrimaryChannel.MeasurementIsDone();

				Application.QualityOneSignalAnalyzerPrimaryChannel.Deactivate();
				Application.QualityTwoSignalAnalyzerPrimaryChannel.Deactivate();
				Application.QualityThreeSignalAnalyzerPrimaryChannel.Deactivate();
                Application.QualityFourSignalAnalyzerPrimaryChannel.Deactivate();

				if (!_firstChannelEvaluationFound)
				{
					var results = new List<EvaluatedResult>
					{
						Application.QualityOneSignalAnalyzerPrimaryChannel.EvaluatedResult,
						Application.QualityTwoSignalAnalyzerPrimaryChannel.EvaluatedResult,
						Application.QualityThreeSignalAnalyzerPrimaryChannel.EvaluatedResult,
						Application.QualityFourSignalAnalyzerPrimaryChannel.EvaluatedResult
					}.Where(r => r != null);
					// Undefined results are not excluded here, so any non-null result qualifies,
					// lowest Quality first.
					var detailedEvaluatedResult = results.OrderBy(r => r.Quality).FirstOrDefault();

					if (detailedEvaluatedResult != null)
					{
						Application.MeasurementData.AddEvaluatedResultToChannel(detailedEvaluatedResult.ChannelNumber, detailedEvaluatedResult);
						Application.Propagator.SendEvaluatedResult(detailedEvaluatedResult);
						Application.Calculator.EvaluatedResults.Add(detailedEvaluatedResult);
						Application.CreatePlateauMarkerResult(detailedEvaluatedResult);
						_firstChannelEvaluationFound = true;
					}
				}

				// The error is recorded only when no channel 0 result exists, whether from earlier
				// or just rescued.
				if (!_firstChannelEvaluationFound)
				{
					Application.MeasurementData.MeasurementErrorCode = errorCode;
					Application.MeasurementData.SetChannelError(0, errorCode);
					Application.Propagator.SendApplicationError(errorCode);
				}	

				if (_firstChannelEvaluationFound)
				{
				    // With a channel 0 result the measurement is not ended; the application's
				    // current State is returned, which is this instance unless it has already
				    // changed.
				    return Application.State == this ? this : Application.State;
				}
			    return new WaitingProbeRemovalState(Application);
		    }
			

            /// <summary>
            /// Marks the measurement and both channels with errorCode regardless of results already
            /// found, then moves to probe removal; the max timer is not deactivated here.
            /// </summary>
            public override CeloxState AbortApplication(ErrorCode errorCode)
			{
            	MlgLogger.Instance.WriteLogEntryAssync(string.Format("Place {0} AbortApplication in {1}", Application.Place, this),
                    CategorySource.Application, TraceEventType.Information);
				
			    Application.MeasurementData.MeasurementErrorCode = errorCode;
				Application.MeasurementData.SetChannelError(0, errorCode);
				Application.MeasurementData.SetChannelError(1, errorCode);
				Application.Propagator.SendApplicationError(errorCode);

                return new WaitingProbeRemovalState(Application);
			}

		#endregion
	}
}
