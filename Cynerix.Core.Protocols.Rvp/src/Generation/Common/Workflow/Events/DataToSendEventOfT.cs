/*
 * Typed send event: the constructor stores the command in the inherited property, and the hiding
 * property casts it back to TCommand. Create builds this class by reflection through that
 * single-argument constructor.
 */
using System.Diagnostics;
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Workflow.Contracts;
using Cynerix.Core.Workflow.Core;

namespace Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events
{
    [DebuggerStepThrough]
    internal class DataToSendEvent<TCommand> : DataToSendEvent where TCommand : IRvpSerializableCommand
    {
        public DataToSendEvent(TCommand command)
        {
            base.Command = command;
        }

        /// <summary>
        /// Hides the base property with a typed view.
        /// </summary>
        public new TCommand Command => (TCommand)base.Command;
    }
}
