/*
 * Marks the connection as down, stops every place driver and moves straight on to ConnectingState;
 * a PhysicalConnectionEstablishedEvent received in this state also leads to ConnectingState.
 */
using Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events;
using Cynerix.Core.Workflow;
using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.States
{
    internal class DisconnectedState : StateBase<IConnectionManagementProcess>, IProcessEvent<PhysicalConnectionEstablishedEvent>
    {
        public DisconnectedState(IConnectionManagementProcess stateMachine) : base(stateMachine)
        {
        }

        protected override void OnDo()
        {
            StateMachine.UpdateConnectionState(false);
            foreach (var communicationActivityManager in StateMachine.PlaceDrivers)
            {
                communicationActivityManager.Stop();
            }

            // The transition does not wait for an event, so a new connection attempt begins as
            // soon as the drivers are stopped.
            StateMachine.Transition.To<ConnectingState>();
        }

        public void ProcessEvent(PhysicalConnectionEstablishedEvent eventToProcess)
        {
            StateMachine.Transition.To<ConnectingState>();
        }
    }
}
