using System;
using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Workflow
{
    /// <summary>
    /// Binds the lifecycle steps to the virtual On* methods of a <see cref="StateBase"/>.
    /// </summary>
    public class StateHandle : StateHandleBase
    {
        /// <summary>
        /// Each delegate is bound to this state instance, so the handle keeps the state alive.
        /// </summary>
        public StateHandle(StateBase state)
        {
            CanEnter = new StateFunction<bool>(state.OnCanEnter);
            Enter = new StateAction(state.OnEnter);
            Do = new StateAction(state.OnDo);
            Exit = new StateAction(state.OnExit);
            CanTransitionTo = new StateFunction<IState, bool>(state.OnCanTransitionTo);
            CanTransitionFrom = new StateFunction<IState, bool>(state.OnCanTransitionFrom);
        }

        /// <summary>
        /// Adapters let the base handle call plain delegates through its step interfaces.
        /// </summary>
        private sealed class StateAction : IStateAction
        {
            private readonly Action _action;

            public StateAction(Action action) => _action = action;

            public void Execute() => _action();
        }

        private sealed class StateFunction<TResult> : IStateFunction<TResult>
        {
            private readonly Func<TResult> _function;

            public StateFunction(Func<TResult> function) => _function = function;

            public TResult Execute() => _function();
        }

        /// <summary>
        /// The two-type form passes the other state to the transition checks.
        /// </summary>
        private sealed class StateFunction<TInput, TResult> : IStateFunction<TInput, TResult>
        {
            private readonly Func<TInput, TResult> _function;

            public StateFunction(Func<TInput, TResult> function) => _function = function;

            public TResult Execute(TInput inputValue) => _function(inputValue);
        }
    }
}
