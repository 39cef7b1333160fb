using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Workflow
{
    /// <summary>
    /// A link of a component chain. OnActivate and OnDeactivate run only when the activation
    /// actually changes; events pass on to the successor.
    /// </summary>
    public abstract class ComponentBase : IComponent
    {
        private readonly object _sync = new object();

        public virtual string LogicalName => GetType().Name;

        public bool IsActivated { get; private set; }

        public IComponent Succesor { get; private set; }

        /// <summary>Returns the next component, so a.Chain(b).Chain(c) builds a, b, c.</summary>
        public IComponent Chain(IComponent nextComponentInChain)
        {
            Succesor = nextComponentInChain;
            return nextComponentInChain;
        }

        public void Activate()
        {
            lock (_sync)
            {
                if (IsActivated)
                    return;
                IsActivated = true;
            }

            OnActivate();
        }

        /// <summary>May be called from the component's own thread and from outside at once.</summary>
        public void Deactivate()
        {
            lock (_sync)
            {
                if (!IsActivated)
                    return;
                IsActivated = false;
            }

            OnDeactivate();
        }

        public virtual void ProcessEvent(IEvent eventToProcess)
        {
            Succesor?.ProcessEvent(eventToProcess);
        }

        protected abstract void OnActivate();

        protected abstract void OnDeactivate();
    }
}
