using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    /// <summary>
    /// A class for creating rvp commands.
    /// </summary>
    public sealed class CommandFactory : ICommandFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandFactory"/> class.
        /// </summary>
        public CommandFactory()
        {
            // Scans only this assembly, once per factory. Two command types with the same
            // identifier make ToDictionary throw, so each RemoteViewerCommand value may be tagged
            // on one class at most.
            ImplementedCommandTypes =
                GetType().Assembly.GetTypes()
                         .Where(
                             t => (t.GetInterfaces().Contains(typeof(IRvpDeserializableCommand)) && !t.IsAbstract && t.IsClass) &&
                                 t.GetCustomAttributes(typeof(CommandIdentifierAttribute), true).Any())
                         .Select(s => new { Type = s, Command = s.GetCustomAttributes(typeof(CommandIdentifierAttribute), true).OfType<CommandIdentifierAttribute>().Single().Command })
                         .ToDictionary(k => k.Command, e => e.Type);
        }

        /// <summary>
        /// Gets the implemented command types.
        /// </summary>
        /// <value>The implemented command types.</value>
        /// <remarks>Key is the <see cref="RemoteViewerCommand"/> and the value is the type of the command.</remarks>
        public IDictionary<RemoteViewerCommand, Type> ImplementedCommandTypes { get; }

        /// <summary>
        /// Tries to create a command.
        /// </summary>
        /// <param name="commandId">The command identifier.</param>
        /// <param name="networkBytes">The network bytes.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="createdCommand">The created command.</param>
        /// <returns><b>True</b> if the command could be create (could read the network bytes), otherwise <b>false</b>.</returns>
        public bool TryCreate(byte commandId, List<byte> networkBytes, IRvpLogger logger, out IRvpDeserializableCommand createdCommand)
        {
            logger.LogData(TraceEventType.Verbose, $"CommandFactory v2 TryCreate: for commandID '{commandId}'.");

            // The enum cast does not check the value, so an id with no registered type falls
            // through to UnknownCommand instead of failing.
            var commandIdentifier = (RemoteViewerCommand)commandId;

            if (ImplementedCommandTypes.ContainsKey(commandIdentifier))
            {
                var commandType = ImplementedCommandTypes[commandIdentifier];
                // Passing true allows non-public parameterless constructors. A type without a
                // parameterless constructor throws here.
                createdCommand = (IRvpDeserializableCommand)Activator.CreateInstance(commandType, true);
            }
            else
            {
                createdCommand = new UnknownCommand();
            }

            logger.LogData(TraceEventType.Verbose, $"CommandFactory v2 TryCreate: Command for type '{createdCommand.GetType()}' created.");

            // Commands read from an array snapshot, so the list changes only through the
            // RemoveRange below.
            var networkData = networkBytes.ToArray();
            if (createdCommand.CanAccept(networkData))
            {
                var amountReceived = createdCommand.Accept(networkData);
                logger.LogData(TraceEventType.Verbose,$"CommandFactory v2 TryCreate: '{amountReceived}' bytes where read into command '{createdCommand.GetType()}'.");

                // This skips the removal on an empty list. RemoveRange still throws if Accept
                // reports more bytes than the list holds.
                if (networkBytes.Count > 0)
                {
                    networkBytes.RemoveRange(0, amountReceived);
                }
            }
            else
            {
                logger.LogData(TraceEventType.Verbose, $"CommandFactory v2 TryCreate: Unable to read the data for command '{createdCommand.GetType()}'.");
                // No bytes are removed on this path, so the same data stays in the list for a
                // later attempt. The out value is null whenever false is returned.
                createdCommand = null;
            }

            return createdCommand != null;
        }

        /// <summary>
        /// This class could be tagged on a command, and is used to have speaking command routing
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
        internal class CommandIdentifierAttribute : Attribute
        {
            public CommandIdentifierAttribute(RemoteViewerCommand command)
            {
                Command = command;
            }

            public RemoteViewerCommand Command { get; }
        }
    }
}
