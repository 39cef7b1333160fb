/*
 * Handles outgoing commands while a place is idle. Simple commands are forwarded through
 * CommandExecutor unchanged. Signalization commands are checked against the place's declared
 * signalization types before sending. Start-measurement and enter-config commands are not sent
 * from here; they move the machine to MeasuringState or ConfigState and pass the command along.
 */
using System.Diagnostics;
using System.Linq;
using Cynerix.Core.Protocols.Rvp.Commands.V2;
using Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events;
using Cynerix.Core.Workflow;
using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Place.Workflow.States
{
    internal class IdleState : StateBase<IPlaceProcess>, 
        IProcessEvent<DataToSendEvent<SampleRateCommand>>,
        IProcessEvent<DataToSendEvent<SignalizationCommand>>,
        IProcessEvent<DataToSendEvent<SignalizationAdvancedCommand>>,
        IProcessEvent<DataToSendEvent<ProbeTypeCommand>>,
        IProcessEvent<DataToSendEvent<StartMeasurementCommand>>,
        IProcessEvent<DataToSendEvent<EnterConfigModeCommand>>,
        IProcessEvent<DataToSendEvent<LanceInfoCommand>>
    {
        public IdleState(IPlaceProcess stateMachine) : base(stateMachine)
        {
        }

        /// <summary>
        /// Unlike ConfigState, the interval is not written into PlaceConfiguration here.
        /// </summary>
        public void ProcessEvent(DataToSendEvent<SampleRateCommand> eventToProcess)
        {
            StateMachine.CommandExecutor.Send(eventToProcess.Command);
        }

        public void ProcessEvent(DataToSendEvent<SignalizationCommand> eventToProcess)
        {
            // Checked right away, since no config session is open to declare more types. A single
            // undeclared element type logs a warning and drops the whole command; an empty element
            // list passes.
            foreach (var element in eventToProcess.Command.SignalizationElements)
            {
                if(!StateMachine.PlaceConfiguration.AvailableSignalizationTypes.Contains(element.Type))
                {
                    this.StateMachine.RvpLogger.LogData(TraceEventType.Warning,$"{StateMachine.PlaceConfiguration.Information.Name}: Cannot send update for undeclared signalization type ({element.Type})");
                    return;
                }
            }
            
            StateMachine.CommandExecutor.Send(eventToProcess.Command);
        }
        
        public void ProcessEvent(DataToSendEvent<SignalizationAdvancedCommand> eventToProcess)
        {
            // Same all-or-nothing type check as for SignalizationCommand.
            foreach (var element in eventToProcess.Command.SignalizationElements)
            {
                if(!StateMachine.PlaceConfiguration.AvailableSignalizationTypes.Contains(element.Type))
                {
                    this.StateMachine.RvpLogger.LogData(TraceEventType.Warning,$"{StateMachine.PlaceConfiguration.Information.Name}: Cannot send update for undeclared signalization type ({element.Type})");
                    return;
                }
            }
            
            StateMachine.CommandExecutor.Send(eventToProcess.Command);
        }

        public void ProcessEvent(DataToSendEvent<ProbeTypeCommand> eventToProcess)
        {
            StateMachine.CommandExecutor.Send(eventToProcess.Command);
        }

        public void ProcessEvent(DataToSendEvent<StartMeasurementCommand> eventToProcess)
        {
            // Nothing is sent here; the command is handed to the transition into MeasuringState.
            StateMachine.Transition.To<MeasuringState>(eventToProcess.Command);
        }

        public void ProcessEvent(DataToSendEvent<EnterConfigModeCommand> eventToProcess)
        {
            // Not sent here; ConfigState sends an EnterConfigModeCommand from its OnDo once
            // entered.
            StateMachine.Transition.To<ConfigState>(eventToProcess.Command);
        }

        public void ProcessEvent(DataToSendEvent<LanceInfoCommand> eventToProcess)
        {
            StateMachine.CommandExecutor.Send(eventToProcess.Command);
        }
    }
}
