using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks.Events
{
    /// <summary>
    /// An event carrying data received from the viewer.
    /// </summary>
    internal interface IRvpEvent : IEvent
    {
        IRvpInputData Payload { get; }
    }
}
