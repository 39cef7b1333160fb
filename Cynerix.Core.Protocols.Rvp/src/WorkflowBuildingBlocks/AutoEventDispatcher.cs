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
        /// not batched. Events that arrive once the dispatcher is disposed (a pinger thread ending
        /// while the driver shuts down) are dropped.
        /// </summary>
        public void Dispatch(IEvent eventToDispatch)
        {
            try
            {
                _eventDispatcher.Dispatch(eventToDispatch);
                _eventDispatcher.Run();
            }
            catch (System.ObjectDisposedException) when (_eventDispatcher.IsDisposed)
            {
            }
        }
    }
}
