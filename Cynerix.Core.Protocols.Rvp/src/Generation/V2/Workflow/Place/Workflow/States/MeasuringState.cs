/*
 * Handles outgoing commands for a place while a measurement runs, forwarding each to the command
 * executor after checks specific to this state. Entering the state sends the start-measurement
 * command taken from the state configuration and clears the ignore-samples flag. Sample-rate,
 * sample and warning commands are discarded while that flag is set. Samples, warnings,
 * signalization and chart annotations are checked against the place configuration and are logged
 * and dropped when they refer to undeclared channels, types or axes. An end-measurement command is
 * sent and moves the machine to IdleState.
 */
using Cynerix.Core.Protocols.Rvp.Commands.V2;
using Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events;
using Cynerix.Core.Workflow;
using Cynerix.Core.Workflow.Contracts;
using System.Diagnostics;
using System.Linq;
namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Place.Workflow.States
{
	internal class MeasuringState : StateBase<IPlaceProcess>, IProcessEvent<DataToSendEvent<SampleRateCommand>>, IProcessEvent<DataToSendEvent<SetHeatNumberCommand>>, IProcessEvent<DataToSendEvent<SignalizationCommand>>, IProcessEvent<DataToSendEvent<SignalizationAdvancedCommand>>, IProcessEvent<DataToSendEvent<ResultCommand>>, IProcessEvent<DataToSendEvent<ProbeTypeCommand>>, IProcessEvent<DataToSendEvent<SampleCommand>>, IProcessEvent<DataToSendEvent<WarningCommand>>, IProcessEvent<DataToSendEvent<ChartResultAnnotationCommand>>, IProcessEvent<DataToSendEvent<IgnoreSamplesCommand>>, IProcessEvent<DataToSendEvent<StartMeasurementCommand>>, IProcessEvent<DataToSendEvent<EndMeasurementCommand>>, IProcessEvent<DataToSendEvent<LanceInfoCommand>>
	{
		/// <summary>
		/// Set by IgnoreSamplesCommand and cleared on entry or on a restart with new parameters;
		/// while true, sample-rate, sample and warning commands are discarded without logging.
		/// </summary>
		private bool _ignoreSamples;

		/// <summary>
		/// Start command of the measurement in progress, compared with incoming start commands to
		/// detect a repeat or a restart.
		/// </summary>
		private StartMeasurementCommand _activeMeasurementParameters;

		public MeasuringState(IPlaceProcess stateMachine)
			: base(stateMachine)
		{
		}

		/// <summary>
		/// Runs on entering the state; the cast throws if Configuration holds a type other than
		/// StartMeasurementCommand.
		/// </summary>
		protected override void OnDo()
		{
			_ignoreSamples = false;
			_activeMeasurementParameters = (StartMeasurementCommand)base.Configuration;
			base.StateMachine.CommandExecutor.Send(_activeMeasurementParameters);
		}

		/// <summary>
		/// Sample-rate changes are suppressed together with samples while ignoring is on.
		/// </summary>
		public void ProcessEvent(DataToSendEvent<SampleRateCommand> eventToProcess)
		{
			if (!_ignoreSamples)
			{
				base.StateMachine.CommandExecutor.Send(eventToProcess.Command);
			}
		}

		/// <summary>
		/// Heat number, probe type, result and lance information are forwarded with no checks, even
		/// while samples are ignored.
		/// </summary>
		public void ProcessEvent(DataToSendEvent<SetHeatNumberCommand> eventToProcess)
		{
			base.StateMachine.CommandExecutor.Send(eventToProcess.Command);
		}

		public void ProcessEvent(DataToSendEvent<SignalizationCommand> eventToProcess)
		{
			// Every element must have a type listed in AvailableSignalizationTypes; the first
			// undeclared one logs a warning and drops the whole command, not just that element. An
			// empty element list passes and is sent.
			foreach (Cynerix.Core.Protocols.Rvp.Commands.V2.Model.SignalizationOldElement signalizationElement in eventToProcess.Command.SignalizationElements)
			{
				if (!base.StateMachine.PlaceConfiguration.AvailableSignalizationTypes.Contains(signalizationElement.Type))
				{
					base.StateMachine.RvpLogger.LogData(TraceEventType.Warning, base.StateMachine.PlaceConfiguration.Information.Name + ": Cannot send update for undeclared signalization element (" + signalizationElement.Type.ToString() + ")");
					return;
				}
			}
			base.StateMachine.CommandExecutor.Send(eventToProcess.Command);
		}

		public void ProcessEvent(DataToSendEvent<SignalizationAdvancedCommand> eventToProcess)
		{
			// Same all-or-nothing type check as the handler above, applied to the advanced element
			// model.
			foreach (Cynerix.Core.Protocols.Rvp.Commands.V2.Model.SignalizationElement signalizationElement in eventToProcess.Command.SignalizationElements)
			{
				if (!base.StateMachine.PlaceConfiguration.AvailableSignalizationTypes.Contains(signalizationElement.Type))
				{
					base.StateMachine.RvpLogger.LogData(TraceEventType.Warning, base.StateMachine.PlaceConfiguration.Information.Name + ": Cannot send update for undeclared signalization element (" + signalizationElement.Type.ToString() + ")");
					return;
				}
			}
			base.StateMachine.CommandExecutor.Send(eventToProcess.Command);
		}

		public void ProcessEvent(DataToSendEvent<ProbeTypeCommand> eventToProcess)
		{
			base.StateMachine.CommandExecutor.Send(eventToProcess.Command);
		}

		public void ProcessEvent(DataToSendEvent<ResultCommand> eventToProcess)
		{
			base.StateMachine.CommandExecutor.Send(eventToProcess.Command);
		}

		public void ProcessEvent(DataToSendEvent<SampleCommand> eventToProcess)
		{
			if (!_ignoreSamples)
			{
				// All returns true when no configured channel has the sample's ChannelId,
				// including when no channels are configured at all, so such a sample is logged and
				// dropped.
				if (base.StateMachine.PlaceConfiguration.Channels.All((Cynerix.Core.Protocols.Rvp.Commands.V2.Model.ChannelConfiguration c) => c.Id != eventToProcess.Command.ChannelId))
				{
					base.StateMachine.RvpLogger.LogData(TraceEventType.Warning, string.Format("{0}: Cannot send sample with undeclared channel ID ({1})", base.StateMachine.PlaceConfiguration.Information.Name, eventToProcess.Command.ChannelId));
				}
				else
				{
					base.StateMachine.CommandExecutor.Send(eventToProcess.Command);
				}
			}
		}

		public void ProcessEvent(DataToSendEvent<WarningCommand> eventToProcess)
		{
			// Warnings follow the sample rules: suppressed while ignoring, and dropped with a log
			// entry if the channel is undeclared.
			if (!_ignoreSamples)
			{
				if (base.StateMachine.PlaceConfiguration.Channels.All((Cynerix.Core.Protocols.Rvp.Commands.V2.Model.ChannelConfiguration c) => c.Id != eventToProcess.Command.ChannelId))
				{
					base.StateMachine.RvpLogger.LogData(TraceEventType.Warning, string.Format("{0}: Cannot send warning with undeclared channel ID ({1})", base.StateMachine.PlaceConfiguration.Information.Name, eventToProcess.Command.ChannelId));
				}
				else
				{
					base.StateMachine.CommandExecutor.Send(eventToProcess.Command);
				}
			}
		}

		public void ProcessEvent(DataToSendEvent<ChartResultAnnotationCommand> eventToProcess)
		{
			// Label used only in log messages; Name "Temp" and Unit "C" give "Temp (C)".
			string text = eventToProcess.Command.Name + " (" + eventToProcess.Command.Unit + ")";
			// A missing chart configuration is logged at Information level, whereas an undeclared
			// axis ID is logged as a Warning.
			if (base.StateMachine.PlaceConfiguration.ChartConfiguration == null)
			{
				base.StateMachine.RvpLogger.LogData(TraceEventType.Information, base.StateMachine.PlaceConfiguration.Information.Name + ": Cannot send chart annotation (" + text + ") because no chart configuration is provided.");
			}
			else if (base.StateMachine.PlaceConfiguration.ChartConfiguration.YAxes.All((Cynerix.Core.Protocols.Rvp.Commands.V2.Model.YAxisConfiguration y) => y.Id != eventToProcess.Command.AxisId))
			{
				base.StateMachine.RvpLogger.LogData(TraceEventType.Warning, $"{base.StateMachine.PlaceConfiguration.Information.Name}: Cannot send chart annotation ({text}) with undeclared axis ID ({eventToProcess.Command.AxisId})");
			}
			else
			{
				base.StateMachine.CommandExecutor.Send(eventToProcess.Command);
			}
		}

		public void ProcessEvent(DataToSendEvent<IgnoreSamplesCommand> eventToProcess)
		{
			// The flag is updated before sending, and the command itself is always forwarded,
			// whether it turns ignoring on or off.
			_ignoreSamples = eventToProcess.Command.IgnoreSamples;
			base.StateMachine.CommandExecutor.Send(eventToProcess.Command);
		}

		public void ProcessEvent(DataToSendEvent<EndMeasurementCommand> eventToProcess)
		{
			base.StateMachine.CommandExecutor.Send(eventToProcess.Command);
			// The end command goes out before the state is left.
			base.StateMachine.Transition.To<IdleState>();
		}

		public void ProcessEvent(DataToSendEvent<StartMeasurementCommand> eventToProcess)
		{
			// A start command for which != yields false against the active one is neither sent
			// again nor logged.
			if (eventToProcess.Command != _activeMeasurementParameters)
			{
				// A different measurement ID is logged and the new command is dropped; the active
				// measurement stays as it is.
				if (eventToProcess.Command.MeasurementId != _activeMeasurementParameters.MeasurementId)
				{
					base.StateMachine.RvpLogger.LogData(TraceEventType.Warning, $"Cannot send new start measurement command with different measurement ID (old: {_activeMeasurementParameters.MeasurementId}, new: {eventToProcess.Command.MeasurementId}) during active measurement.");
					return;
				}
				// Same measurement ID with other parameters restarts it: ignoring is cleared, and
				// the new command becomes the active one and is sent.
				_ignoreSamples = false;
				_activeMeasurementParameters = eventToProcess.Command;
				base.StateMachine.CommandExecutor.Send(_activeMeasurementParameters);
			}
		}

		public void ProcessEvent(DataToSendEvent<LanceInfoCommand> eventToProcess)
		{
			base.StateMachine.CommandExecutor.Send(eventToProcess.Command);
		}
	}
}
