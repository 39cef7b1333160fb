/*
 * Handles outgoing commands while a place is in configuration mode. Entering the state sends an
 * EnterConfigModeCommand. Most configuration commands are checked by the state machine's
 * Validator, recorded into PlaceConfiguration and then sent through CommandExecutor; when a check
 * fails, an error is logged and the command is neither stored nor sent. Signalization commands are
 * held back and only released on exit, after their element types are checked. An
 * ExitConfigModeCommand is sent and then moves the machine to IdleState.
 */
using System.Diagnostics;
using System.Linq;
using Cynerix.Core.Protocols.Rvp.Commands.V2;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events;
using Cynerix.Core.Workflow;
using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Place.Workflow.States
{
    internal class ConfigState : StateBase<IPlaceProcess>,
        IProcessEvent<DataToSendEvent<SampleRateCommand>>,
        IProcessEvent<DataToSendEvent<SignalizationCommand>>,
        IProcessEvent<DataToSendEvent<ProbeTypeCommand>>,
        IProcessEvent<DataToSendEvent<SamplingConfigurationCommand>>,
        IProcessEvent<DataToSendEvent<ChartConfigurationCommand>>,
        IProcessEvent<DataToSendEvent<AddDisplayResultAreaConfigurationCommand>>,
        IProcessEvent<DataToSendEvent<AddDisplayTextAreaConfigurationCommand>>,
        IProcessEvent<DataToSendEvent<RemoveDisplayConfigurationsCommand>>,
        IProcessEvent<DataToSendEvent<SignalizationConfigurationCommand>>,
        IProcessEvent<DataToSendEvent<ExitConfigModeCommand>>,
        IProcessEvent<DataToSendEvent<LanceInfoCommand>>
    {
        /// <summary>
        /// Holds the latest SignalizationCommand received in this state; each new one replaces the
        /// previous, so at most one is sent on exit.
        /// </summary>
        private SignalizationCommand _queuedCommand;

        public ConfigState(IPlaceProcess stateMachine) : base(stateMachine)
        {
        }

        /// <summary>
        /// Sends the state's Configuration, cast to EnterConfigModeCommand, so the place enters
        /// config mode. It also clears any signalization left from an earlier session so it is not
        /// sent again.
        /// </summary>
        protected override void OnDo()
        {
            StateMachine.CommandExecutor.Send((EnterConfigModeCommand)Configuration);
            _queuedCommand = null;
        }

        protected override void OnExit()
        {
            // Types are checked at exit rather than on arrival, so types declared by a
            // SignalizationConfigurationCommand later in the same session count. If any one
            // element has an undeclared type, a warning is logged and the whole queued command is
            // dropped. An empty element list passes and is sent.
            if (_queuedCommand != null)
            {
                foreach (var element in _queuedCommand.SignalizationElements)
                {
                    if(!StateMachine.PlaceConfiguration.AvailableSignalizationTypes.Contains(element.Type))
                    {
                        this.StateMachine.RvpLogger.LogData(TraceEventType.Warning,$"{StateMachine.PlaceConfiguration.Information.Name}: Cannot send update for undeclared signalization element ({element.Type})");
                        return;
                    }
                }
            
                StateMachine.CommandExecutor.Send(_queuedCommand);
            }
        }

        public void ProcessEvent(DataToSendEvent<SampleRateCommand> eventToProcess)
        {
            // The interval is recorded in PlaceConfiguration before sending; IdleState forwards
            // the same command without recording it.
            StateMachine.PlaceConfiguration.InjectSampleInterval(eventToProcess.Command.SampleInterval);
            StateMachine.CommandExecutor.Send(eventToProcess.Command);
        }

        public void ProcessEvent(DataToSendEvent<SignalizationCommand> eventToProcess)
        {
            // Only queued here; OnExit validates and sends it.
            this._queuedCommand = eventToProcess.Command;
        }

        public void ProcessEvent(DataToSendEvent<ProbeTypeCommand> eventToProcess)
        {
            StateMachine.CommandExecutor.Send(eventToProcess.Command);
        }

        public void ProcessEvent(DataToSendEvent<SamplingConfigurationCommand> eventToProcess)
        {
            // On a failed check, neither the channel list nor the command goes anywhere.
            var validationResult = StateMachine.Validator.Validate(eventToProcess.Command.ChannelConfigurations);
            if (!validationResult.IsValid)
            {
                StateMachine.RvpLogger.LogData(TraceEventType.Error,
                    $"{eventToProcess.Command.GetType().Name} in {Name} rejected. Reason: {validationResult.ValidationError.Message}");
                return;
            }

            StateMachine.PlaceConfiguration.InjectChannels(eventToProcess.Command.ChannelConfigurations);
            StateMachine.CommandExecutor.Send(eventToProcess.Command);
        }

        public void ProcessEvent(DataToSendEvent<ChartConfigurationCommand> eventToProcess)
        {
            // X axis is checked first and Y axes second; a failure in either stops the command.
            // The chart configuration is updated only after both pass.
            var validationResult = StateMachine.Validator.Validate(eventToProcess.Command.XAxis);
            if (!validationResult.IsValid)
            {
                StateMachine.RvpLogger.LogData(TraceEventType.Error,
                    $"{eventToProcess.Command.GetType().Name} in {Name} rejected. Reason: {validationResult.ValidationError.Message}");
                return;
            }
            
            validationResult = StateMachine.Validator.Validate(eventToProcess.Command.YAxisConfigurations);
            if (!validationResult.IsValid)
            {
                StateMachine.RvpLogger.LogData(TraceEventType.Error,
                    $"{eventToProcess.Command.GetType().Name} in {Name} rejected. Reason: {validationResult.ValidationError.Message}");
                return;
            }

            StateMachine.PlaceConfiguration.ChartConfiguration.InjectConfiguration(eventToProcess.Command.XAxis, eventToProcess.Command.YAxisConfigurations);
            StateMachine.CommandExecutor.Send(eventToProcess.Command);
        }

        public void ProcessEvent(DataToSendEvent<AddDisplayResultAreaConfigurationCommand> eventToProcess)
        {
            // A display configuration is created on first use so the areas below have somewhere to
            // go.
            if (this.StateMachine.PlaceConfiguration.DisplayConfiguration == null)
            {
                this.StateMachine.PlaceConfiguration.InjectDisplayConfiguration(new RvpConfiguration.DisplayConfiguration());
            }

            // The new area is appended to the existing result areas, or to an empty array when
            // there are none. The whole set is validated, so the new area is checked against the
            // existing ones: 2 stored areas plus 1 new means 3 are validated and, if valid,
            // stored.
            var newAreas = (this.StateMachine.PlaceConfiguration.DisplayConfiguration.ResultAreas ??
                            new ResultArea[0])
                .Concat(Enumerable.Repeat(eventToProcess.Command.AreaConfiguration, 1)).ToArray();

            var validationResult = StateMachine.Validator.Validate(newAreas);
            if (!validationResult.IsValid)
            {
                StateMachine.RvpLogger.LogData(TraceEventType.Error,
                    $"{eventToProcess.Command.GetType().Name} in {Name} rejected. Reason: {validationResult.ValidationError.Message}");
                return;
            }
            
            this.StateMachine.PlaceConfiguration.DisplayConfiguration.InjectAreas(newAreas);
            this.StateMachine.CommandExecutor.Send(eventToProcess.Command);
        }

        public void ProcessEvent(DataToSendEvent<AddDisplayTextAreaConfigurationCommand> eventToProcess)
        {
            if (this.StateMachine.PlaceConfiguration.DisplayConfiguration == null)
            {
                this.StateMachine.PlaceConfiguration.InjectDisplayConfiguration(new RvpConfiguration.DisplayConfiguration());
            }

            // Same scheme as for result areas, but on the text area list.
            var newAreas = (this.StateMachine.PlaceConfiguration.DisplayConfiguration.TextAreas ??
                            new TextArea[0])
                .Concat(Enumerable.Repeat(eventToProcess.Command.AreaConfiguration, 1)).ToArray();

            var validationResult = StateMachine.Validator.Validate(newAreas);
            if (!validationResult.IsValid)
            {
                StateMachine.RvpLogger.LogData(TraceEventType.Error,
                    $"{eventToProcess.Command.GetType().Name} in {Name} rejected. Reason: {validationResult.ValidationError.Message}");
                return;
            }
            
            this.StateMachine.PlaceConfiguration.DisplayConfiguration.InjectAreas(newAreas);
            this.StateMachine.CommandExecutor.Send(eventToProcess.Command);
        }

        public void ProcessEvent(DataToSendEvent<RemoveDisplayConfigurationsCommand> eventToProcess)
        {
            // Clears the whole display configuration, so the next add command starts from a fresh
            // one with no areas.
            this.StateMachine.PlaceConfiguration.InjectDisplayConfiguration(null);
            this.StateMachine.CommandExecutor.Send(eventToProcess.Command);
        }

        public void ProcessEvent(DataToSendEvent<SignalizationConfigurationCommand> eventToProcess)
        {
            // Once stored, these types are what OnExit checks the queued signalization against.
            var validationResult = StateMachine.Validator.Validate(eventToProcess.Command.SignalizationTypes);
            if (!validationResult.IsValid)
            {
                StateMachine.RvpLogger.LogData(TraceEventType.Error,
                    $"{eventToProcess.Command.GetType().Name} in {Name} rejected. Reason: {validationResult.ValidationError.Message}");
                return;
            }
            
            this.StateMachine.PlaceConfiguration.InjectNewAvailableSignalizationTypes(eventToProcess.Command.SignalizationTypes);
            this.StateMachine.CommandExecutor.Send(eventToProcess.Command);
        }

        public void ProcessEvent(DataToSendEvent<ExitConfigModeCommand> eventToProcess)
        {
            // The exit command goes out before the transition to IdleState, whose own
            // signalization handler then checks types as soon as a command arrives.
            StateMachine.CommandExecutor.Send(eventToProcess.Command);
            StateMachine.Transition.To<IdleState>();
        }

        public void ProcessEvent(DataToSendEvent<LanceInfoCommand> eventToProcess)
        {
            StateMachine.CommandExecutor.Send(eventToProcess.Command);
        }
    }
}
