/*
 * Entry state of connection management: it subscribes the connection monitor to the physical
 * channel, starts that channel unless it is already running, then moves to DisconnectedState.
 */
using Cynerix.Core.Workflow;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.States
{
    internal class InitState : StateBase<IConnectionManagementProcess>
    {
        public InitState(IConnectionManagementProcess stateMachine) : base(stateMachine)
        {
        }

        protected override void OnDo()
        {
            var physical = StateMachine.Physical;
            StateMachine.ConnectionMonitor.Subscribe(physical);
            // A channel that is already started is left as it is and not started a second time.
            if (!physical.IsStarted)
            {
                physical.Start();
            }

            StateMachine.Transition.To<DisconnectedState>();
        }
    }
}
