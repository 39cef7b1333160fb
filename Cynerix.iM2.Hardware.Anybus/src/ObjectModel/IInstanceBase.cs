using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel
{
    /// <summary>
    /// Represents an instance of an object that answers object messages.
    /// </summary>
    internal interface IInstanceBase
    {
        /// <summary>
        /// Gets the response to a command.
        /// </summary>
        /// <param name="commandCode">The command code.</param>
        /// <param name="commandExtension">The command extension.</param>
        /// <param name="msgData">The message data.</param>
        /// <returns>The response message.</returns>
        IObjectMessage GetResponse(byte commandCode, ushort commandExtension, byte[] msgData);
    }
}
