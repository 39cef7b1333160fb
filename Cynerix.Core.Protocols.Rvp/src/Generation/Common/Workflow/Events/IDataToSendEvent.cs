using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events
{
    /// <summary>
    /// An event carrying a command to send to the viewer.
    /// </summary>
    internal interface IDataToSendEvent : IEvent
    {
        IRvpSerializableCommand Command { get; }
    }
}
