using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Cynerix.Core.Workflow.Contracts;
using Cynerix.Core.Workflow.Core;

namespace Cynerix.Core.Workflow
{
    /// <summary>
    /// Base of every state: the lifecycle steps its state handle runs, a component chain, and
    /// event handling that reaches the state's IProcessEvent for the event's runtime type.
    /// </summary>
    public abstract class StateBase : IState
    {
        private readonly IWorkflowLogger _logger;

        protected StateBase(IStateMachine stateMachine)
            : this(stateMachine, false)
        {
        }

        internal StateBase(IStateMachine stateMachine, IWorkflowLogger logger)
            : this(stateMachine, false, logger)
        {
        }

        internal StateBase(IStateMachine stateMachine, bool isRoot, IWorkflowLogger logger = null)
        {
            // A root machine owns itself, so its pseudo-states and handlers reach it alike.
            StateMachine = isRoot ? (IStateMachine)this : stateMachine;
            _logger = logger;
            ComponentChain = new ComponentChain();
            StateHandle = new StateHandle(this);
        }

        public string Name => GetType().Name;

        public IStateMachine StateMachine { get; }

        /// <summary>Set by the transition into this state.</summary>
        public object Configuration { get; set; }

        public IComponentChain ComponentChain { get; set; }

        public StateHandleBase StateHandle { get; set; }

        /// <summary>A state without a logger of its own uses its machine's.</summary>
        public IWorkflowLogger WorkflowLogger =>
            _logger ?? (ReferenceEquals(StateMachine, this) ? null : StateMachine?.WorkflowLogger);

        public event DataEventHandler<IEvent> RequestDispatch;

        public void Dispatch(IEvent evnt)
        {
            RequestDispatch?.Invoke(this, new EventArgs<IEvent>(evnt));
        }

        public virtual void ProcessEvent(IEvent eventToProcess)
        {
            ComponentChain.ProcessEvent(eventToProcess);
            InvokeHandler(eventToProcess);
            OnPostProcessEvent(eventToProcess);
        }

        /// <summary>
        /// Calls IProcessEvent&lt;T&gt; for exactly the event's runtime type, if this state has
        /// it; events are often built by MakeGenericType and known only by that type.
        /// </summary>
        private protected void InvokeHandler(IEvent eventToProcess)
        {
            var handler = typeof(IProcessEvent<>).MakeGenericType(eventToProcess.GetType());
            if (!GetType().GetInterfaces().Contains(handler))
                return;

            try
            {
                handler.GetMethod(nameof(IProcessEvent<IEvent>.ProcessEvent)).Invoke(this, new object[] { eventToProcess });
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        protected internal virtual bool OnCanEnter() => true;

        protected internal virtual void OnEnter()
        {
        }

        protected internal virtual void OnDo()
        {
        }

        protected internal virtual void OnExit()
        {
        }

        protected internal virtual bool OnCanTransitionTo(IState nextState) => true;

        protected internal virtual bool OnCanTransitionFrom(IState previousState) => true;

        protected virtual void OnPostProcessEvent(IEvent eventToProcess)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
