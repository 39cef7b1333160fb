/*
 * Defines the base send event, which holds a serializable command with medium priority, and a
 * factory that picks its concrete form. Native commands become a DataToSendEvent typed to the
 * command's runtime class. Every other command becomes a SendNonNativeCommandEvent.
 */
using System.Diagnostics;
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Workflow.Contracts;
using Cynerix.Core.Workflow.Core;

namespace Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events
{
    [DebuggerStepThrough]
    internal class DataToSendEvent : IDataToSendEvent
    {
        /// <summary>
        /// Protected, so instances are built only through subclasses or Create.
        /// </summary>
        protected DataToSendEvent()
        {
        }

        public EventPriority Priority => EventPriority.Medium;

        public IRvpSerializableCommand Command { get; protected set; }

        internal static IDataToSendEvent Create<TCommand>(TCommand command, bool isNativeCommand) where TCommand : IRvpSerializableCommand
        {
            if (isNativeCommand)
            {
                // The generic type is built from command.GetType() rather than TCommand, so the
                // typed event matches the concrete class even when the caller holds only the
                // interface.
                return (IDataToSendEvent)System.Activator.CreateInstance(typeof(DataToSendEvent<>).MakeGenericType(command.GetType()), command);
            }

            return new SendNonNativeCommandEvent(command);
        }
    }
}
