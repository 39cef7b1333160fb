/*
 * Forwards measurement, lamp, probe, result and configuration events from the operation stream to
 * every connected remote-viewer scoreboard as RVP commands. Each incoming argument is queued on a
 * consumer and dispatched by its runtime type to a HandleArgument overload, which builds commands
 * and broadcasts them through SendToAllScoreboards. State for each of the two places lives in
 * CachedData: last lamp states, probe type, heat number, result layout, error code and results
 * that arrived before a measurement started. Add configures a new connection and then replays that
 * cached state to it. Results are held back until StartMeasuring and the buffer is cleared at
 * PostCalculationFinished.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Cynerix.Core.Protocols.Rvp;
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Protocols.Rvp.Commands.V2;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Threading;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.InternalClients.Scoreboards;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Probes = Cynerix.MultilabGlobal.Service.General.Probe;
using State = Cynerix.MultilabGlobal.Service.General.State.OnOffState;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
	public class MlgClientRemoteViewerSender : MlgClientInternal
	{
		/// <summary>
		/// Shared by both places and incremented on every StartMeasuring, so consecutive
		/// measurements get different identifiers. As a byte it wraps from 255 back to 0 in the
		/// default unchecked context.
		/// </summary>
		private byte _measurementIdentifier;
		/// <summary>
		/// Runs the queued work from Add and HandleArgumentDynamically, so the cached data is read
		/// and written through this consumer rather than directly on the caller's thread.
		/// </summary>
		private readonly Consumer _consumer;
		/// <summary>
		/// Holds exactly Place1 and Place2, filled in the constructor. Indexing it with any other
		/// Places value throws KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<Places, CachedData> _cachedData;
		/// <summary>
		/// Guarded by locking the list itself, because Add and Remove change it directly while
		/// broadcasts run from consumer work.
		/// </summary>
		private readonly List<IRvpConnection<IPhysicalRvp>> _connections;

		/// <summary>
		/// State kept for one place so that a scoreboard connecting later can be brought up to
		/// date, and so that results arriving early can be replayed once the measurement starts.
		/// </summary>
		internal class CachedData
		{
			public CachedData(Places place)
			{
				Place = place;
				LastSentLamps = new List<SignalizationElement>();
				ResultsFoundBeforeMeasurementStart = new List<ResultBase>();

				// Starts as None so that SendCache has a valid probe type to send before any probe
				// has been detected.
				Probe = ProbeType.None;
			}

			public ProbeType Probe { get; set; }

			public Places Place { get; }
			/// <summary>
			/// Filled while MeasurementOngoing is false. It is replayed at StartMeasuring but
			/// cleared only at PostCalculationFinished, so replayed entries stay in the list for
			/// the whole measurement.
			/// </summary>
			internal List<ResultBase> ResultsFoundBeforeMeasurementStart { get; }

			/// <summary>
			/// Holds at most one element per lamp type, because the automation-data handler removes
			/// the old entry of a type before adding the new one.
			/// </summary>
			internal List<SignalizationElement> LastSentLamps { get; }

			/// <summary>
			/// Reset to NoError at StartMeasuring, set at WaitingProbeRemoval and sent with
			/// EndMeasurementCommand at PostCalculationFinished.
			/// </summary>
			internal ErrorCode ErrorCode { get; set; }

			internal string HeatNumber { get; set; }

			internal bool MeasurementOngoing { get; set; }

			public bool Wireless { get; set; }

			/// <summary>
			/// Set to "N/A" for non-wireless places. Add reads it only when Wireless is true.
			/// </summary>
			public string PanId { get; set; }

			/// <summary>
			/// Null until the first application-info argument arrives for the place. It defines
			/// which results are shown and how they are formatted.
			/// </summary>
			public ScoreboardResultInfo[] ScoreboardResultInfo { get; set; }

			/// <summary>
			///     Sends cached Informations through the given connection
			/// </summary>
			/// <param name="rvpConnection">the connection to be used</param>
			public void SendCache(IRvpConnection<IPhysicalRvp> rvpConnection)
			{
				// Lamps are replayed only if some were sent before, using the same one-second
				// interval as live lamp updates. The probe type is sent every time, even when it
				// is still None.
				if (LastSentLamps.Any())
				{
					var lampStateCommand = new SignalizationAdvancedCommand(
						(byte) Place,
						TimeSpan.FromSeconds(1),
						LastSentLamps.ToArray());

					rvpConnection.Send(lampStateCommand);
				}

				var probeTypeCommand = new ProbeTypeCommand((byte) Place, Probe);
				rvpConnection.Send(probeTypeCommand);
			}
		}

		public MlgClientRemoteViewerSender()
		{
			_consumer = new Consumer("Consumer MlgClientRemoteViewerSender");

			_connections = new List<IRvpConnection<IPhysicalRvp>>();
			_cachedData = new Dictionary<Places, CachedData>
			{
				{Places.Place1, new CachedData(Places.Place1)},
				{Places.Place2, new CachedData(Places.Place2)}
			};
		}

		/// <summary>
		///     Add a new Client that should receive data (late binding)
		/// </summary>
		/// <param name="rvpConnection">a new RVP connection</param>
		/// <param name="clearTextAreas">true, if text data areas should be removed on connection</param>
		public void Add(IRvpConnection<IPhysicalRvp> rvpConnection, bool clearTextAreas)
		{
			// The connection is configured and connected before it joins the broadcast list, so it
			// is never sent commands in an unconnected state.
			var configuration = WirelessScoreboardConfigurationHelper.CreateConfiguration(rvpConnection.Places, clearTextAreas);
			rvpConnection.Connect(configuration);
			lock (_connections)
				_connections.Add(rvpConnection);

			// The replay is queued on the consumer, so it runs in order with the argument handlers
			// that read and write the same cached data.
			_consumer.ExecuteAsync(ct =>
			{
				foreach (var cachedData in _cachedData)
				{
					var data = cachedData.Value;
					data.SendCache(rvpConnection);

					// Worked cases: a wireless place with PanId "A1" yields DisconnectedCharacter
					// followed by " A1"; a non-wireless place, or a wireless one with a null
					// PanId, yields DisconnectedCharacter alone.
					string panIdString = null;
					if (data.Wireless)
						panIdString = data?.PanId ?? "";

					if (!String.IsNullOrEmpty(panIdString))
						panIdString = " " + panIdString;

					var disconnectedString = $"{DisconnectedCharacter}{panIdString}";
					// Every new scoreboard starts out showing each place as disconnected, with
					// zero battery and zero signal, until a QubeInfo argument updates it.
					rvpConnection.Send(new LanceInfoCommand((byte) data.Place, false, 0, 0, disconnectedString));
				}
			});
		}

		/// <summary>
		///     Remove the receiving client with the provided UniqueIdentifier.
		/// </summary>
		/// <param name="guid">the unique identifier of the connection</param>
		public void Remove(Guid guid)
		{
			// Only drops matching entries from the broadcast list, and does nothing if none match.
			// The connection itself is not disconnected here.
			lock (_connections)
				_connections.RemoveAll(c => c.UniqueIdentifier == guid);
		}

		protected override void FillDelegate()
		{
			base.FillDelegate();
			// Every operation argument is routed to the dynamic dispatcher. Types that match no
			// specific overload end up in the empty base overload.
			MlgClientOperationsAll += HandleArgumentDynamically;
			RegisterInterest(typeof(MlgOperationArgumentMeasurement));
			RegisterInterest(typeof(MlgOperationArgumentAutomationData));
			RegisterInterest(typeof(MlgOperationArgumentAutomationDataPulsating));
			RegisterInterest(typeof(MlgOperationArgumentProbeDetected));
			RegisterInterest(typeof(MlgOperationArgumentEvaluatedResult));
			RegisterInterest(typeof(MlgOperationArgumentCalculatedResult));
			RegisterInterest(typeof(MlgOperationArgumentCheckmate));
			RegisterInterest(typeof(MlgOperationArgumentApplicationInfo));
			RegisterInterest(typeof(MlgOperationArgumentPlaceConfigChanged));
			RegisterInterest(typeof(MlgOperationArgumentQubeInfo));
		}

		private void HandleArgumentDynamically(MlgOperationArgumentBase arg)
		{
			// The cast to dynamic makes overload resolution happen at run time on the argument's
			// actual type. The catch logs failures, such as a mapping that throws or a missing
			// dictionary key, so that one bad argument does not stop the consumer.
			_consumer.ExecuteAsync(_ => {
				try
				{
                    HandleArgument((dynamic)arg);
                }
                catch (Exception e)
				{
					MlgLogger.Instance.WriteLogEntryAssync(e,
						nameof(MlgClientRemoteViewerSender) + "' handling argument " + arg.GetType().Name + " FAILED");
				}
			});
		}

		/// <summary>
		/// only called for unknown arg types
		/// </summary>
		private void HandleArgument(MlgOperationArgumentBase arg)
		{ }

		private void HandleArgument(MlgOperationArgumentAutomationData argument)
		{
			// Only places whose mode has a wireless display receive lamp updates, and only those
			// updates reach the lamp cache.
			if (!argument.Mode.HasWirelessDisplay)
				return;

			var elements = MapSignalization(argument.Green, argument.Yellow, argument.Red, argument.Blue, argument.Horn);
			if (elements.Any())
			{
				var lampStateCommand = new SignalizationAdvancedCommand(
					(byte) argument.Place,
					TimeSpan.FromSeconds(1),
					elements);
				SendToAllScoreboards(lampStateCommand);

				// Only the automation-data path updates the cache; pulsating signals are not
				// stored. Example: a cached Green On followed by a new Green Off leaves only Green
				// Off, and lamps not named in the update stay as they were.
				var lastSentLamps = _cachedData[argument.Place].LastSentLamps;
				foreach (var affectedLamp in elements)
				{
					lastSentLamps.RemoveAll(c => c.Type == affectedLamp.Type);
					lastSentLamps.Add(affectedLamp);
				}
			}
		}

		public void HandleArgument(MlgOperationArgumentAutomationDataPulsating argument)
		{
			// Only lamps that are set on the argument are sent, and Blue is never included.
			// PulseCount becomes the element's blink count, and the argument's own Interval
			// replaces the fixed one second.
			var elements = new List<SignalizationElement>();

			if (argument.Green != null)
			{
				var element = MapSingleSignalization(Cynerix.Core.Protocols.Rvp.Commands.V2.Model.SignalizationType.Green, argument.Green.EndState,
					argument.Green.PulseCount);
				elements.Add(element);
			}

			if (argument.Yellow != null)
			{
				var element = MapSingleSignalization(Cynerix.Core.Protocols.Rvp.Commands.V2.Model.SignalizationType.Yellow, argument.Yellow.EndState,
					argument.Yellow.PulseCount);
				elements.Add(element);
			}

			if (argument.Red != null)
			{
				var element = MapSingleSignalization(Cynerix.Core.Protocols.Rvp.Commands.V2.Model.SignalizationType.Red, argument.Red.EndState,
					argument.Red.PulseCount);
				elements.Add(element);
			}

			if (argument.Horn != null)
			{
				var element = MapSingleSignalization(Cynerix.Core.Protocols.Rvp.Commands.V2.Model.SignalizationType.Horn, argument.Horn.EndState,
					argument.Horn.PulseCount);
				elements.Add(element);
			}

			// An end state other than On or Off (the error display asks for Blinking) maps to no
			// element: left out, as MapSignalization does, so the command never holds a null.
			elements.RemoveAll(l => l == null);
			if (elements.Any())
			{
				var lampStateCommand = new SignalizationAdvancedCommand(
					(byte) argument.Place,
					argument.Interval,
					elements.ToArray());
				SendToAllScoreboards(lampStateCommand);
			}
		}

		private void HandleArgument(MlgOperationArgumentEvaluatedResult argument)
		{
			var place = argument.Place;
			var cachedData = _cachedData[place];
			var evaluatedResult = argument.EvaluatedResult;

			// Results that arrive before StartMeasuring are held back so that the scoreboard first
			// receives StartMeasurementCommand and then the results.
			if (!cachedData.MeasurementOngoing)
			{
				cachedData.ResultsFoundBeforeMeasurementStart.Add(evaluatedResult);
				return;
			}

			SendResultBase(place, evaluatedResult);
		}

		private void HandleArgument(MlgOperationArgumentCalculatedResult argument)
		{
			// Each result in the list is either buffered or sent on its own. The place is the same
			// for the whole list.
			foreach (var calculatedResult in argument.CalculatedResultList)
			{
				var place = argument.Place;
				var cachedData = _cachedData[place];
				if (!cachedData.MeasurementOngoing)
				{
					cachedData.ResultsFoundBeforeMeasurementStart.Add(calculatedResult);
					continue;
				}

				SendResultBase(place, calculatedResult);
			}
		}

		private void HandleArgument(MlgOperationArgumentMeasurement argument)
		{
			if (argument.State == MeasurementState.StartMeasuring)
			{
				// The heat number sent here is the one cached from the last application-info
				// argument, so it is null if none has arrived.
				_measurementIdentifier++;
				_cachedData[argument.Place].ErrorCode = ErrorCode.NoError;
				_cachedData[argument.Place].MeasurementOngoing = true;
				var place = Convert.ToByte(argument.Place);
				var timestamp = argument.Timestamp;
				var heatNumber = _cachedData[argument.Place].HeatNumber;
				SendToAllScoreboards(new StartMeasurementCommand(place, _measurementIdentifier, timestamp, heatNumber));

				var resultsFoundBeforeMeasurementStart = _cachedData[argument.Place].ResultsFoundBeforeMeasurementStart;
				// The buffer is replayed after StartMeasurementCommand has been sent. Later
				// results go straight out, because MeasurementOngoing is now true.
				foreach (var result in resultsFoundBeforeMeasurementStart)
					SendResultBase(argument.Place, result);
			}
			else if (argument.State == MeasurementState.WaitingProbeRemoval)
			{
				// The error code is only stored here. It reaches the scoreboards with
				// EndMeasurementCommand.
				_cachedData[argument.Place].ErrorCode = MapErrorCode(argument.MeasurementFinallyErrorCode);
			}
			else if (argument.State == MeasurementState.PostCalculationFinished)
			{
				var place = Convert.ToByte(argument.Place);
				var errorCode = _cachedData[argument.Place].ErrorCode;
				// Measurement states other than these three are ignored.
				_cachedData[argument.Place].MeasurementOngoing = false;
				_cachedData[argument.Place].ResultsFoundBeforeMeasurementStart.Clear();
				SendToAllScoreboards(new EndMeasurementCommand(place, errorCode));
			}
		}

		private void HandleArgument(MlgOperationArgumentProbeDetected argument)
		{
			var place = Convert.ToByte(argument.Place);
			var probeType = argument.ProbeType;
			// NoProbe throws in MapProbeType before the cache is touched, and the dispatcher then
			// logs the exception.
			var rvpProbeType = MapProbeType(probeType);
			_cachedData[argument.Place].Probe = rvpProbeType;
			SendToAllScoreboards(new ProbeTypeCommand(place, rvpProbeType));
		}

		private void HandleArgument(MlgOperationArgumentApplicationInfo argument)
		{
			_cachedData[argument.Place].HeatNumber = argument.ApplicationInformation.HeatNumber;
			_cachedData[argument.Place].ScoreboardResultInfo = argument.ApplicationInformation.ScoreboardResults.ToArray();
			// GroupBy keeps the sorted order inside each group, and groups appear in order of
			// their first element. For example, entries (area 1, seq 2), (area 2, seq 1) and (area
			// 1, seq 0) give area 1 with seq 0 then seq 2, followed by area 2.
			var areaToResultMap = argument.ApplicationInformation.ScoreboardResults
				.OrderBy(g => g.DisplaySequence)
				.GroupBy(g => g.AreaId)
				.Select(g => new {AreaId = g.Key, Results = g.ToArray()});

			var place = argument.Place;
			var placeCommand = Convert.ToByte(place);

			// The layout is rebuilt inside config mode: old text areas are removed, then one
			// result area is added for each AreaId. Exit must come after the adds.
			SendToAllScoreboards(new EnterConfigModeCommand(placeCommand));
			SendToAllScoreboards(new RemoveDisplayConfigurationsCommand(placeCommand, RemoveDisplayConfigurationsCommand.AreaTypes.TextAreas));

			foreach (var area in areaToResultMap)
			{
				var resultItems = area.Results.Select(r => new ResultArea.AreaItem(r.Result.DisplayName, r.Result.Unit.Abbreviation)).ToArray();
				// A scoreboard area holds at most five items. Any beyond the first five in display
				// order are dropped with a warning.
				if (resultItems.Length > 5)
				{
					SyncLogger.LogWarn($"{nameof(MlgClientRemoteViewerSender)}' error in configuration, more than 5 results defined." +
					                   " Only taking the first 5 results, and ignoring the others", TraceEventType.Warning);
					resultItems = resultItems.Take(5).ToArray();
				}
					
				if (resultItems.Any())
					SendToAllScoreboards(new AddDisplayResultAreaConfigurationCommand(placeCommand,
						new ResultArea((byte) area.AreaId, resultItems)));
			}

			SendToAllScoreboards(new ExitConfigModeCommand(placeCommand));
			// The heat number is sent with flag false here, while the checkmate handler sends it
			// with true.
			SendToAllScoreboards(new SetHeatNumberCommand(placeCommand, argument.ApplicationInformation.HeatNumber, false));
		}

		private void HandleArgument(MlgOperationArgumentCheckmate argument)
		{
			var place = argument.Place;
			var placeCommand = Convert.ToByte(place);
			SendToAllScoreboards(new SetHeatNumberCommand(placeCommand, argument.HeatNumber, true));
		}

		private void HandleArgument(MlgOperationArgumentQubeInfo argument)
		{
			var isMeasuring = _cachedData[argument.Place].MeasurementOngoing;
			var isConnected = argument.Connected;

			// While a measurement is running, only a disconnect is shown. Connected status updates
			// are suppressed until the measurement ends.
			if (isMeasuring && isConnected)
				return;

			var disconnectedString = $"{DisconnectedCharacter} {argument.Location}";

			SendToAllScoreboards(
				new LanceInfoCommand(
					(byte) argument.Place,
					argument.Connected,
					(byte) argument.BatteryPercentage,
					(byte) argument.RssiPercentage,
					disconnectedString));
		}

		private void HandleArgument(MlgOperationArgumentPlaceConfigChanged argument)
		{
			var lowerPlace = _cachedData[Places.Place1];
			lowerPlace.Wireless = argument.Place1.PlaceType == PlaceType.Wireless;
			// Only the cache is updated. The scoreboards see this on the next Add, which builds
			// the disconnected text from these values.
			lowerPlace.PanId = argument.Place1.PlaceType == PlaceType.Wireless ? argument.Place1.WirelessCode : "N/A";


			var upperPlace = _cachedData[Places.Place2];
			upperPlace.Wireless = argument.Place2.PlaceType == PlaceType.Wireless;
			upperPlace.PanId = argument.Place2.PlaceType == PlaceType.Wireless ? argument.Place2.WirelessCode : "N/A";
		}

		private void SendResultBase(Places place, ResultBase result)
		{
			var placeNumber = (byte)place;
			var resultState = MapResultState(result.State);
			// The id is taken from the EvaluationType object when it is present, and otherwise
			// from the plain EvaluationTypeId.
			var evaluationId = result.EvaluationType?.EvaluationTypeId ?? result.EvaluationTypeId;
			// If no application info has arrived, ScoreboardResultInfo is null and FirstOrDefault
			// throws ArgumentNullException, which the dispatcher logs. A result with no matching
			// entry is not sent.
			var resultInfo = _cachedData[place].ScoreboardResultInfo.FirstOrDefault(i => i.EvaluationId == evaluationId);
			if (resultInfo != null)
			{
				var numberOfDecimals = (sbyte)resultInfo.NumberOfDecimals;
				string extraInformation;
				// NoCalculation and Error both map to RVP Error, and this text tells them apart on
				// the display.
				switch (result.State)
				{
					case Cynerix.MultilabGlobal.Service.General.State.ResultState.NoCalculation:
						extraInformation = "NoEval";
						break;
					case Cynerix.MultilabGlobal.Service.General.State.ResultState.Error:
						extraInformation = "Error";
						break;
					default:
						extraInformation = null;
						break;
				}
				var resultCommand = new ResultCommand(placeNumber, resultInfo.Result.DisplayName,
					resultInfo.Result.Unit.Abbreviation, result.Value, resultState, (ResultColor)resultInfo.Color,
					numberOfDecimals, extraInformation);
				SendToAllScoreboards(resultCommand);
			}
		}

		private const char DisconnectedCharacter = '‹';

		private void SendToAllScoreboards(IRvpSerializableCommand command)
		{
			// The list is copied under the lock and sent outside it, so Add and Remove do not wait
			// for sends and the loop never sees the list change.
			IRvpConnection<IPhysicalRvp>[] connections;
			lock (_connections)
				connections = _connections.ToArray();
			foreach (var rvpConnection in connections)
				rvpConnection.Send(command);
		}

		private ProbeType MapProbeType(Probes.ProbeType probeType)
		{
			// NoProbe and any unlisted value throw, so every caller must deal with an exception
			// rather than a default value.
			switch (probeType)
			{
				case Probes.ProbeType.NoProbe:
					throw new InvalidOperationException();
				case Probes.ProbeType.Celox:
					return ProbeType.Fns;
				case Probes.ProbeType.Temperature:
					return ProbeType.Spectro;
				case Probes.ProbeType.CeloxSlac:
					return ProbeType.WioB100;
				case Probes.ProbeType.Ddl:
					return ProbeType.WioT100;
				case Probes.ProbeType.Taptip:
					return ProbeType.Eddy;
				case Probes.ProbeType.Unknown:
					return ProbeType.None;
				case Probes.ProbeType.EconOCarb:
					return ProbeType.Zero;
				default:
					throw new ArgumentOutOfRangeException(nameof(probeType), probeType, null);
			}
		}

		private Cynerix.Core.Protocols.Rvp.Commands.V2.Model.ResultState MapResultState(Cynerix.MultilabGlobal.Service.General.State.ResultState evaluatedResultState)
		{
			// Valid and ConditionNotSatisfied both show as Valid. Unlisted states throw.
			switch (evaluatedResultState)
			{
				case Cynerix.MultilabGlobal.Service.General.State.ResultState.Valid:
				case Cynerix.MultilabGlobal.Service.General.State.ResultState.ConditionNotSatisfied:
					return Cynerix.Core.Protocols.Rvp.Commands.V2.Model.ResultState.Valid;

				case Cynerix.MultilabGlobal.Service.General.State.ResultState.Unkown:
					return Cynerix.Core.Protocols.Rvp.Commands.V2.Model.ResultState.Invalid;

				case Cynerix.MultilabGlobal.Service.General.State.ResultState.NoCalculation:
				case Cynerix.MultilabGlobal.Service.General.State.ResultState.Error:
					return Cynerix.Core.Protocols.Rvp.Commands.V2.Model.ResultState.Error;

				default:
					throw new ArgumentOutOfRangeException(nameof(evaluatedResultState), evaluatedResultState, null);
			}
		}

		/// <summary>
		/// Lamps in states other than On or Off are filtered out, so the result can be empty, and
		/// the caller then sends nothing.
		/// </summary>
		private static SignalizationElement[] MapSignalization(State green, State yellow, State red, State blue, State horn)
		{
			return new[]
				{
					MapSingleSignalization(Cynerix.Core.Protocols.Rvp.Commands.V2.Model.SignalizationType.Green, green),
					MapSingleSignalization(Cynerix.Core.Protocols.Rvp.Commands.V2.Model.SignalizationType.Yellow, yellow),
					MapSingleSignalization(Cynerix.Core.Protocols.Rvp.Commands.V2.Model.SignalizationType.Red, red),
					MapSingleSignalization(Cynerix.Core.Protocols.Rvp.Commands.V2.Model.SignalizationType.Blue, blue),
					MapSingleSignalization(Cynerix.Core.Protocols.Rvp.Commands.V2.Model.SignalizationType.Horn, horn)
				}
				.Where(l => l != null)
				.ToArray();
		}

		private static SignalizationElement MapSingleSignalization(
			Cynerix.Core.Protocols.Rvp.Commands.V2.Model.SignalizationType signalizationType, State state, byte blinkCount = 0)
		{
			Cynerix.Core.Protocols.Rvp.Commands.V2.Model.SignalizationState lampState;
			switch (state)
			{
				case State.Off:
					lampState = Cynerix.Core.Protocols.Rvp.Commands.V2.Model.SignalizationState.Off;
					break;
				case State.On:
					lampState = Cynerix.Core.Protocols.Rvp.Commands.V2.Model.SignalizationState.On;
					break;
				default:
					return null;
			}

			return new SignalizationElement(signalizationType, lampState, blinkCount);
		}
		private static ErrorCode MapErrorCode(Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling.ErrorCode errorCode)
		{
			// SmartPack and QubeNotConnected both map to Err_20_RackAddress, and Unknown maps to
			// NoError. Unlisted codes throw.
			switch (errorCode)
			{
				case Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling.ErrorCode.NO_ERROR:
					return ErrorCode.NoError;
				case Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling.ErrorCode.QubeParadise:
					return ErrorCode.QubeParadise;
				case Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling.ErrorCode.SmartPack:
					return ErrorCode.Err_20_RackAddress;
				case Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling.ErrorCode.InvalidMeasurement:
				case Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling.ErrorCode.Attention:
					return ErrorCode.AnalysisIncomplete;
				case Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling.ErrorCode.QubeNotConnected:
					return ErrorCode.Err_20_RackAddress;
				case Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling.ErrorCode.QubeBatteryLow:
					return ErrorCode.QubeBatteryLow;
				case Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling.ErrorCode.Unknown:
					return ErrorCode.NoError;
				default:
					throw new ArgumentOutOfRangeException(nameof(errorCode), errorCode, null);
			}
		}
	}
}
