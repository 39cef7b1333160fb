using Cynerix.Core.Workflow.Contracts;
using Cynerix.Core.Workflow.Core;

namespace Cynerix.Core.Workflow
{
    /// <summary>
    /// Hosts a state machine in a passive or an active event dispatcher.
    /// </summary>
    public class WorkflowFactory : IWorkflowFactory
    {
        public IPassiveWorkflow CreatePassiveWorkflow(IStateMachine stateMachine) => new PassiveWorkflow(stateMachine);

        public IActiveWorkflow CreateActiveWorkflow(IStateMachine stateMachine) => new ActiveWorkflow(stateMachine);

        /// <summary>
        /// The machine's dispatch requests go to the host's queue. An abort, or a machine that
        /// reached a final state, terminates the host, which lets Dispose return.
        /// </summary>
        private sealed class PassiveWorkflow : PassiveEventDispatcher, IPassiveWorkflow
        {
            public PassiveWorkflow(IStateMachine stateMachine)
            {
                StateMachine = stateMachine;
                StateMachine.RequestDispatch += OnRequestDispatch;
            }

            public IStateMachine StateMachine { get; }

            private void OnRequestDispatch(object sender, EventArgs<IEvent> e) => Dispatch(e.Data);

            protected override void OnHandleReceivedEvent(IEvent evnt)
            {
                StateMachine.ProcessEvent(evnt);
                if (evnt is AbortEvent || StateMachine.IsFinal)
                    Terminate(evnt is AbortEvent || StateMachine.IsAborted);
            }

            protected override void Dispose(bool disposing) => StateMachine.RequestDispatch -= OnRequestDispatch;
        }

        /// <summary>Same as the passive host, on the dispatcher's own thread.</summary>
        private sealed class ActiveWorkflow : ActiveEventDispatcher, IActiveWorkflow
        {
            public ActiveWorkflow(IStateMachine stateMachine)
            {
                StateMachine = stateMachine;
                StateMachine.RequestDispatch += OnRequestDispatch;
            }

            public IStateMachine StateMachine { get; }

            private void OnRequestDispatch(object sender, EventArgs<IEvent> e) => Dispatch(e.Data);

            protected override void OnHandleReceivedEvent(IEvent evnt)
            {
                StateMachine.ProcessEvent(evnt);
                if (evnt is AbortEvent || StateMachine.IsFinal)
                    Terminate(evnt is AbortEvent || StateMachine.IsAborted);
            }

            protected override void Dispose(bool disposing) => StateMachine.RequestDispatch -= OnRequestDispatch;
        }
    }
}
