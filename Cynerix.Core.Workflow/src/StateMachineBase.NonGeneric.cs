using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.Core.Workflow.Contracts;
using Cynerix.Core.Workflow.Core;
using Cynerix.Core.Workflow.States;

namespace Cynerix.Core.Workflow
{
    /// <summary>
    /// A state that holds states: it starts in InActiveState, moves between its registered states
    /// through Transition, and hands each event to its current state.
    /// </summary>
    public abstract class StateMachineBase : StateBase, IStateMachine
    {
        private readonly List<IState> _states = new List<IState>();

        protected StateMachineBase()
            : this((IWorkflowLogger)null)
        {
        }

        protected StateMachineBase(IWorkflowLogger logger)
            : base(null, true, logger)
        {
            Initialize();
        }

        protected StateMachineBase(IStateMachine parent)
            : base(parent)
        {
            Initialize();
        }

        private void Initialize()
        {
            StateCollection = _states.AsReadOnly();
            Transition = new StateTransitioner(this);

            Register(new InActiveState(this));
            Register(new InitialState(this));
            Register(new EndState(this));
            Register(new AbortState(this));
            // The first transition then has a previous state to leave and to log.
            CurrentState = GetState<InActiveState>();
        }

        public IState CurrentState { get; private set; }

        public ReadOnlyCollection<IState> StateCollection { get; private set; }

        public bool IsFinal { get; private set; }

        public bool IsAborted { get; private set; }

        public IStateTransitioner Transition { get; set; }

        /// <summary>Dispatch requests of the state bubble up to this machine's host.</summary>
        public void Register(IState state)
        {
            _states.Add(state);
            state.RequestDispatch += (sender, e) => Dispatch(e.Data);
        }

        public void SetFinal(bool aborted)
        {
            IsFinal = true;
            IsAborted = aborted;
        }

        public void Reset()
        {
            IsFinal = false;
            IsAborted = false;
        }

        public TState GetState<TState>()
            where TState : class, IState
        {
            return _states.OfType<TState>().First();
        }

        /// <summary>
        /// Leaves the current state and enters the next one unless one of them refuses. A
        /// transition started in the next state's OnDo nests inside this one.
        /// </summary>
        internal void SetCurrentState(IState nextState, object configuration)
        {
            var previousState = CurrentState;
            if (!previousState.StateHandle.CanTransitionTo.Execute(nextState)
                || !nextState.StateHandle.CanTransitionFrom.Execute(previousState)
                || !nextState.StateHandle.CanEnter.Execute())
                return;

            previousState.StateHandle.Exit.Execute();
            nextState.Configuration = configuration;
            CurrentState = nextState;
            WorkflowLogger?.LogStateTransition(this, previousState, nextState);
            nextState.StateHandle.Enter.Execute();
            nextState.StateHandle.Do.Execute();
        }

        /// <summary>
        /// An abort request ends the machine in AbortState. Any other event passes the component
        /// chain, then the current state, then this machine's own handler and post-processing.
        /// </summary>
        public override void ProcessEvent(IEvent eventToProcess)
        {
            WorkflowLogger?.LogProcessEvent(eventToProcess);
            try
            {
                if (eventToProcess is AbortEvent abortEvent && abortEvent.AbortStateMachine)
                {
                    SetCurrentState(GetState<AbortState>(), null);
                    return;
                }

                ComponentChain.ProcessEvent(eventToProcess);
                CurrentState.ProcessEvent(eventToProcess);
                InvokeHandler(eventToProcess);
                OnPostProcessEvent(eventToProcess);
            }
            catch (Exception e)
            {
                WorkflowLogger?.LogException(e);
                throw;
            }
        }
    }
}
