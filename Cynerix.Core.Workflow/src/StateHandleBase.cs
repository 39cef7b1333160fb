using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Workflow
{
    /// <summary>
    /// The lifecycle steps of one state, as the state machine runs them in a transition.
    /// </summary>
    public abstract class StateHandleBase
    {
        internal IStateFunction<bool> CanEnter { get; private protected set; }

        internal IStateAction Enter { get; private protected set; }

        internal IStateAction Do { get; private protected set; }

        internal IStateAction Exit { get; private protected set; }

        internal IStateFunction<IState, bool> CanTransitionTo { get; private protected set; }

        internal IStateFunction<IState, bool> CanTransitionFrom { get; private protected set; }
    }
}
