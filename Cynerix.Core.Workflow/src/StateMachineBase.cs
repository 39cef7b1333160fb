/*
 * Lets a state machine see its parent through a strongly typed StateMachine property, which casts
 * the base value to TParentStateMachine.
 */
namespace Cynerix.Core.Workflow
{
    public abstract class StateMachineBase<TParentStateMachine> : StateMachineBase where TParentStateMachine : Contracts.IStateMachine
    {
        protected StateMachineBase(TParentStateMachine parent)
            : base(parent)
        {
        }

        protected TParentStateMachine StateMachine
        {
            get
            {
                return (TParentStateMachine)base.StateMachine;
            }
        }
    }
}
