using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Exceptions;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Command.Base
{
    /// <summary>Base class of a response received from a module.</summary>
    public class ResponseCommand
    {
        private bool _hasErrorCode;
        private byte _errorCode;

        /// <summary>Gets the command code.</summary>
        /// <value>The command code.</value>
        public CommandCode CommandCode { get; private set; }

        /// <summary>Gets the payload of the response without the error code.</summary>
        /// <value>The data.</value>
        public byte[] Data { get; private set; }

        /// <summary>Initializes a new instance of the <see cref="ResponseCommand"/> class.</summary>
        /// <param name="commandCode">The command code.</param>
        /// <param name="hasErrorCode">if set to <c>true</c> the first received byte is an error code.</param>
        internal ResponseCommand(CommandCode commandCode, bool hasErrorCode = true)
        {
            CommandCode = commandCode;
            _hasErrorCode = hasErrorCode;
            _errorCode = 0;
        }

        /// <summary>Sets the received raw data.</summary>
        internal byte[] ReceivedData
        {
            set
            {
                if (_hasErrorCode)
                {
                    // The first byte is the module's error code and the remaining bytes become
                    // Data; an empty array fails here because no error code can be read.
                    var bai = new ByteArrayIterator(value);
                    _errorCode = bai.NextItem(1)[0];
                    // A one-byte response carries only the error code, so Data stays null instead
                    // of an empty array.
                    if (value.Length > 1)
                    {
                        Data = bai.NextItem(value.Length - 1);
                    }
                }
                else
                {
                    // Without an error code the whole payload is kept as Data, sharing the
                    // caller's array.
                    Data = value;
                }
            }
        }

        /// <summary>Validates the response and throws if the module reported an error.</summary>
        /// <exception cref="ResponseException">The module returned an error code.</exception>
        public void Validate()
        {
            // Zero means success; any other value is reported together with the command code.
            if (_errorCode != 0)
            {
                throw new ResponseException(string.Format("Error: {0} for command {1}", _errorCode, CommandCode));
            }
        }
    }
}
