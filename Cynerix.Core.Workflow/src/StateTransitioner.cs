/*
 * Moves a state machine to a state chosen by type. To fetches the state instance through GetState
 * on the machine given at construction, then makes it current through SetCurrentState with an
 * optional configuration.
 */
using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Workflow
{
    internal sealed class StateTransitioner
        : IStateTransitioner
    {
        private readonly StateMachineBase _stateMachine;

        public StateTransitioner(StateMachineBase stateMachine)
        {
            _stateMachine = stateMachine;
        }

        public void To<TState>()
            where TState : class, IState
        {
            // The parameterless form passes null as the configuration.
            To<TState>(null);
        }

        public void To<TState>(object configuration)
            where TState : class, IState
        {
            TState state = _stateMachine.GetState<TState>();
            _stateMachine.SetCurrentState(state, configuration);
        }
    }
}
