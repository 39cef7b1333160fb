/*
 * Connection-management state used once the remote viewer has been configured. Entering it marks
 * RVP as initialized, leaving it clears that flag, and its do-activity starts every place driver.
 * Two events return the process to DisconnectedState: physical connection loss, and a ping failure
 * at a moment when no driver reports an active place connection. Non-native commands go straight
 * to the command executor. After any event, outgoing data and RVP events whose command or payload
 * names a place are passed to the driver of that place.
 */
using System.Linq;
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events;
using Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Place;
using Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks.Events;
using Cynerix.Core.Workflow;
using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.States
{
    internal class ConnectedState : StateBase<IConnectionManagementProcess>,
        IProcessEvent<PingFailedEvent>, IProcessEvent<PhysicalConnectionLostEvent>, IProcessEvent<SendNonNativeCommandEvent>
    {
        public ConnectedState(IConnectionManagementProcess stateMachine) : base(stateMachine)
        {
        }

        protected override void OnEnter()
        {
            StateMachine.UpdateRvpInitialized(true);
        }

        protected override void OnDo()
        {
            // Starts every driver, which sets its started flag so an error-triggered rebuild
            // restarts it.
            foreach (var communicationActivityManager in StateMachine.PlaceDrivers)
            {
                communicationActivityManager.Start();
            }
        }

        protected override void OnExit()
        {
            StateMachine.UpdateRvpInitialized(false);
        }

        public void ProcessEvent(PingFailedEvent eventToProcess)
        {
            // All returns true for an empty driver list, so with no places any ping failure
            // disconnects; with two drivers where one is still active, the state stays Connected.
            if (StateMachine.PlaceDrivers.All(pd => !pd.PlaceConnectionActive))
            {
                StateMachine.Transition.To<DisconnectedState>();
            }
        }

        public void ProcessEvent(PhysicalConnectionLostEvent eventToProcess)
        {
            StateMachine.Transition.To<DisconnectedState>();
        }

        public void ProcessEvent(SendNonNativeCommandEvent eventToProcess)
        {
            // These commands are sent as they are, with no routing to a place.
            StateMachine.CommandExecutor.Send(eventToProcess.NonNativeCommand);
        }

        /// <summary>
        /// Runs after each processed event, whatever its type, and routes events only by the
        /// PlaceId found on the command or payload.
        /// </summary>
        protected override void OnPostProcessEvent(IEvent eventToProcess)
        {
            if (eventToProcess is DataToSendEvent dataToSendEvent)
            {
                var command = dataToSendEvent.Command;

                if (command is IRvpPlaceInputData placeCommand)
                {
                    // SingleOrDefault throws if two drivers share the same Id; with no matching
                    // driver, the null-conditional call drops the event.
                    StateMachine.PlaceDrivers.SingleOrDefault(p => p.PlaceConfiguration.Information.Id == placeCommand.PlaceId)?.HandleInputEvent(eventToProcess);
                }
            }
            else if (eventToProcess is RvpEvent rvpEvent)
            {
                var payload = rvpEvent.Payload;

                if (payload is IRvpPlaceInputData placeCommand)
                {
                    // Same routing as above, but the place Id is taken from the RVP event's
                    // payload.
                    StateMachine.PlaceDrivers.SingleOrDefault(p => p.PlaceConfiguration.Information.Id == placeCommand.PlaceId)?.HandleInputEvent(eventToProcess);
                }
            }
        }
    }
}
