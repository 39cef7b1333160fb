/*
 * Gives states a strongly typed view of the state machine they belong to. Each constructor
 * forwards unchanged to the non-generic StateBase, and StateMachine casts the base value to
 * TParentStateMachine.
 */
namespace Cynerix.Core.Workflow
{
    public abstract class StateBase<TParentStateMachine> : StateBase
        where TParentStateMachine : Contracts.IStateMachine
    {
        protected StateBase(TParentStateMachine stateMachine)
            : base(stateMachine)
        {
        }

        /// <summary>
        /// Internal, so only this assembly can pass a logger or isRoot; derived states elsewhere
        /// must use the protected constructor.
        /// </summary>
        internal StateBase(TParentStateMachine stateMachine, Contracts.IWorkflowLogger logger)
            : base(stateMachine, logger)
        {
        }

        internal StateBase(TParentStateMachine stateMachine, bool isRoot, Contracts.IWorkflowLogger logger = null)
            : base(stateMachine, isRoot, logger)
        {
        }

        protected TParentStateMachine StateMachine
        {
            get
            {
                // If the base value is of another type, this cast throws InvalidCastException.
                return (TParentStateMachine)base.StateMachine;
            }
        }
    }
}
