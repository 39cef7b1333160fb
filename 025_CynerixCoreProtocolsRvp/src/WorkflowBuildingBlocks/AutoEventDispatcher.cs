using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks
{
    /// <summary>
    /// Implements <see cref="IAutoEventDispatcher"/> to cause the <see cref="IEventDispatcher"/> being
    /// assigned to dispatch any <see cref="IEvent"/> right away while the dispacher is started up.
    /// </summary>
    internal class AutoEventDispatcher : IAutoEventDispatcher
    {
        private IEventDispatcher _eventDispatcher;
        /// <summary>
        /// Must be called before Dispatch, otherwise Dispatch dereferences a null dispatcher.
        /// </summary>
        public void AssignEventDispatcher(IEventDispatcher eventDispatcher)
        {
            _eventDispatcher = eventDispatcher;
        }

        /// <summary>
        /// Runs the dispatcher after every queued event, so each event is processed immediately,
        /// not batched.
        /// </summary>
        public void Dispatch(IEvent eventToDispatch)
        {
            _eventDispatcher.Dispatch(eventToDispatch);
            _eventDispatcher.Run();
        }
    }
}
