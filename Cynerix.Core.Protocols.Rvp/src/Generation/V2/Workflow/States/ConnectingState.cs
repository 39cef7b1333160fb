/*
 * Configures the remote viewer once the physical link is up, then moves to ConnectedState. Its
 * do-activity first marks the connection as up, then sends init and a place assignment that lists
 * every configured place. It then queries the interaction level, falling back to Normal if that
 * request fails. Next it sends each place its configuration, ending with the command that exits
 * config mode. Failures from any other send are not caught here, so in that case the transition to
 * ConnectedState is not reached. Losing the physical connection meanwhile sends the process back
 * to DisconnectedState.
 */
using System.Diagnostics;
using System.Linq;
using Cynerix.Core.Protocols.Rvp.Commands.V2;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events;
using Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks;
using Cynerix.Core.Workflow;
using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.States
{
    internal class ConnectingState : StateBase<IConnectionManagementProcess>, IProcessEvent<PhysicalConnectionLostEvent>
    {
        public ConnectingState(IConnectionManagementProcess stateMachine) : base(stateMachine)
        {
        }

        protected override void OnDo()
        {
            // The connection is marked up before any command is sent; DisconnectedState sets it
            // back to false.
            StateMachine.UpdateConnectionState(true);

            InitializeRvpComm();
        }

        public void ProcessEvent(PhysicalConnectionLostEvent eventToProcess)
        {
            StateMachine.Transition.To<DisconnectedState>();
        }

        private void InitializeRvpComm()
        {
            var configuration = StateMachine.RvpConfiguration;

            StateMachine.RvpLogger.LogData(TraceEventType.Verbose, "Sending init...");
            var initCommand = new InitCommand();
            StateMachine.CommandExecutor.Send(initCommand);
            // The assignment carries every place's Information in configuration order, and it is
            // sent before any per-place command.
            var placeAssignmentCommand = new PlaceAssignmentCommand(configuration.Places.Select(s => s.Information).ToArray());
            StateMachine.CommandExecutor.Send(placeAssignmentCommand);

            // The interaction level is requested after the place assignment and before any
            // per-place configuration.
            InteractionLevelWork();

            foreach (var place in configuration.Places)
            {
                // Sampling, chart and display configuration are each optional and skipped when
                // their section is null.
                if (place.Channels != null)
                {
                    var samplingConfigurationCommand = new SamplingConfigurationCommand(
                        place.Information.Id, place.Channels);
                    StateMachine.CommandExecutor.Send(samplingConfigurationCommand);
                }

                if (place.ChartConfiguration != null)
                {
                    var chartConfigurationCommand = new ChartConfigurationCommand(place.Information.Id,
                        place.ChartConfiguration.XAxis, place.ChartConfiguration.YAxes);
                    StateMachine.CommandExecutor.Send(chartConfigurationCommand);
                }

                if (place.DisplayConfiguration != null)
                {
                    // Text areas are cleared before any area is added for this place.
                    if (place.DisplayConfiguration.ClearTextAreas)
                    {
                        var removeCommand = new RemoveDisplayConfigurationsCommand(place.Information.Id,
                            RemoveDisplayConfigurationsCommand.AreaTypes.TextAreas);
                        StateMachine.CommandExecutor.Send(removeCommand);
                    }

                    if (place.DisplayConfiguration.ResultAreas != null)
                    {
                        foreach (var area in place.DisplayConfiguration.ResultAreas)
                        {
                            var addCommand = new AddDisplayResultAreaConfigurationCommand(place.Information.Id, area);
                            StateMachine.CommandExecutor.Send(addCommand);
                        }
                    }

                    if (place.DisplayConfiguration.TextAreas != null)
                    {
                        foreach (var area in place.DisplayConfiguration.TextAreas)
                        {
                            var addCommand = new AddDisplayTextAreaConfigurationCommand(place.Information.Id, area);
                            StateMachine.CommandExecutor.Send(addCommand);
                        }
                    }
                }

                // Signalization and sample rate are sent for every place, even when all optional
                // sections are absent.
                var signalizationConfigurationCommand = new SignalizationConfigurationCommand(
                    place.Information.Id,
                    place.AvailableSignalizationTypes);
                StateMachine.CommandExecutor.Send(signalizationConfigurationCommand);

                var sampleRateCommand = new SampleRateCommand(place.Information.Id, place.DefaultSampleInterval);
                StateMachine.CommandExecutor.Send(sampleRateCommand);

                // Exiting config mode is always the last command sent for a place.
                var exitConfigModeCommand = new ExitConfigModeCommand(place.Information.Id);
                StateMachine.CommandExecutor.Send(exitConfigModeCommand);
            }

            StateMachine.RvpLogger.LogData(TraceEventType.Verbose, "Init complete...");
            // Reached only when every send above returned without throwing.
            StateMachine.Transition.To<ConnectedState>();
        }

        private void InteractionLevelWork()
        {
            // Normal is the level assigned whenever the request or its reply fails.
            InteractionLevel level = InteractionLevel.Normal;
            try
            {
                StateMachine.RvpLogger.LogData(TraceEventType.Verbose, "Requesting interaction level of remote viewer...");
                // Sends the request and reads the level from the typed
                // ReplyInteractionLevelCommand it returns.
                var reply = StateMachine.CommandExecutor.SendRequest<ReplyInteractionLevelCommand>(new RequestInteractionLevelCommand());
                level = reply.InteractionLevel;
            }
            catch (System.Exception e)
            {
                // Only the exception message is logged, as a warning, and connection setup
                // continues with the default level.
                StateMachine.RvpLogger.LogData(TraceEventType.Warning, $"Failure retrieving the interaction level of the remote viewer. ({e.Message})");
            }

            // Runs whether or not the request succeeded, so some level is always assigned.
            StateMachine.InteractionLevelManager.AssignLevel(level);
            StateMachine.RvpLogger.LogData(TraceEventType.Information, $"Set interaction level to {level}.");
        }
    }
}
