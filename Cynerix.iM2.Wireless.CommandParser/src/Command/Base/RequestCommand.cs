using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command.Base
{
    /// <summary>Base class of a request sent to a module.</summary>
    public class RequestCommand
    {
        /// <summary>Gets the command code.</summary>
        /// <value>The command code.</value>
        public CommandCode CommandCode { get; private set; }

        /// <summary>Gets the payload of the request.</summary>
        /// <value>The data.</value>
        public byte[] Data { get; internal set; }

        /// <summary>Initializes a new instance of the <see cref="RequestCommand"/> class.</summary>
        /// <param name="commandCode">The command code.</param>
        internal RequestCommand(CommandCode commandCode)
        {
            CommandCode = commandCode;
            // Starts with an empty payload so commands without arguments still send a valid,
            // non-null Data.
            Data = new byte[0];
        }
    }
}
