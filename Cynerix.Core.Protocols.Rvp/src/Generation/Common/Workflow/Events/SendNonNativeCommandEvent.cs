/*
 * Send event for commands the native commands library does not recognise. DataToSendEvent.Create
 * builds it when isNativeCommand is false.
 */
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Workflow.Contracts;
using Cynerix.Core.Workflow.Core;

namespace Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events
{
    internal class SendNonNativeCommandEvent : IDataToSendEvent
    {
        public SendNonNativeCommandEvent(IRvpSerializableCommand nonNativeCommand)
        {
            NonNativeCommand = nonNativeCommand;
        }
        
        public EventPriority Priority => EventPriority.Medium;

        public IRvpSerializableCommand NonNativeCommand { get; }
        /// <summary>
        /// The explicit implementation lets code that sees only IDataToSendEvent read the same
        /// command that NonNativeCommand returns.
        /// </summary>
        IRvpSerializableCommand IDataToSendEvent.Command => NonNativeCommand;
    }
}
