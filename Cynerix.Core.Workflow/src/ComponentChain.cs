using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Workflow
{
    /// <summary>
    /// The components of one state, reached from the first link through each Succesor.
    /// </summary>
    internal class ComponentChain : IComponentChain
    {
        private IComponent _first;

        public IComponentInfo FirstComponentOfChain => _first;

        /// <summary>
        /// Replaces any earlier first link; the chain is reached only through it.
        /// </summary>
        public void AttachFirstLink(IComponent firstComponentOfChain)
        {
            _first = firstComponentOfChain;
        }

        public void ActivateAllComponents()
        {
            // Follows Succesor until null; a chain that loops back would never end.
            for (var component = _first; component != null; component = component.Succesor)
                component.Activate();
        }

        public void DeactivateAllComponents()
        {
            for (var component = _first; component != null; component = component.Succesor)
                component.Deactivate();
        }

        public void ProcessEvent(IEvent eventToProcess)
        {
            // Only the first component receives the event; an empty chain ignores it.
            _first?.ProcessEvent(eventToProcess);
        }
    }
}
