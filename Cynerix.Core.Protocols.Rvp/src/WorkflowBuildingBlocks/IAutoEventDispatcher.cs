using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks
{
    internal interface IAutoEventDispatcher
    {
        /// <summary>
        /// The target dispatcher is set through this call rather than a constructor.
        /// </summary>
        void AssignEventDispatcher(IEventDispatcher eventDispatcher);

        void Dispatch(IEvent eventToDispatch);
    }
}
