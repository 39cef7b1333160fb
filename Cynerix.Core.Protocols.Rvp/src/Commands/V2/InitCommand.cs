using System.Linq;
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Exceptions;
using Cynerix.Core.Protocols.Rvp.Utilities;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{  
    /// <summary>
    ///     The "init" command is the first command send from a remote viewer to initialize the connection and to send the remote viewer communication version to the asset.
    ///     It is required to send the init command to ensure a smooth communication between the asset and the remote viewer. Many times the "init" command may also be send by the asset to the remote viewer at the beginning of the communication as well to ensure the version match from the beginning on. Nevertheless the mobile or stationary device is required to send the init-command to the asset before any commands will be executed.
    ///     The required response from the asset is a pong=>command. This "pong" command has a field with a boolean return value. If the init command was received with a version that is not matching the asset protocol then this return value is "FALSE" otherwise it is "TRUE". It is required to check if the pong response value to ensure the asset is working correct.
    /// </summary>
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.Init)]
    [InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
    public sealed class InitCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpSerializableCommand, System.IEquatable<InitCommand>
    {
        /// <summary>
        /// Unlike the other commands, GetNetworkBytes writes no separate length byte; the
        /// serialized version string follows the id byte directly.
        /// </summary>
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.Init;

        /// <summary>
        ///     Creates the init command using the internal (compile time) version information.
        /// </summary>
        public InitCommand()
        {
            // This is the version sent when the command is built locally. Accept overwrites it
            // with the received value.
            ProtocolVersion = "00.02.01";
        }

        /// <summary>
        ///     The version "00.02.01" of this version is describing the rvp version which is supported by the remote viewer. When the asset receives a communication version different to the one the asset is already using, then the RVP settings for the communication will be loaded and the asset will answer with a "pong" command that will include a flag to indicate whether the communication version is supported by the device (true), or not (false)
        /// </summary>
        public string ProtocolVersion { get; private set; }

        /// <summary>
        ///     Checks weather the command byte array provides enough bytes to conduct parsing.
        /// </summary>
        /// <param name="networkBytes">Command content</param>
        /// <returns>True if the received network bytes are long enough, otherwise False.</returns>
        /// <exception cref="RvpProtocolViolationException">
        ///     Thrown if the data length does not match the expectations.
        /// </exception>
        bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
        {
            // At least 3 bytes are required before the length byte at index 1 is read.
            if (networkBytes.Length < 3)
            {
                return false;
            }

            var telegramLength = networkBytes[1];

            // No declared length is a protocol violation here. The method only waits until the id,
            // the length byte and the declared payload are all present; for example, a declared
            // length of 8 needs 10 bytes.
            return networkBytes.Length >= 2 + telegramLength;
        }

        /// <summary>
        ///     Processes received network bytes.
        /// </summary>
        /// <param name="networkBytes">Command content</param>
        /// <returns>Byte count parsed from command content.</returns>
        /// <exception cref="RvpProtocolViolationException">
        ///     Thrown if the data does not match the expectations.
        /// </exception>
        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            // Offset 1, not 2, because the string is read starting at the byte CanAccept treats as
            // the length.
            ushort offset = 1;
            ProtocolVersion = RvString.Deserialize(networkBytes, ref offset);
            return offset;
        }

        /// <summary>
        ///     Returns a string representation including all received values for logging purposes.
        /// </summary>
        /// <returns>
        ///     A string that represents the command including all received values.
        /// </returns>
        public string RetrievePayloadInformation()
        {
            return GetType().Name + " -> protocolVersion:" + ProtocolVersion;
        }

        /// <summary>
        ///     Returns the command serialized as a byte array.
        /// </summary>
        /// <returns>Byte array containing the command.</returns>
        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            return ((byte)CommandId).Combine(RvString.Serialize(ProtocolVersion));
        }

        public bool Equals(InitCommand other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // The static string.Equals is ordinal and treats two null versions as equal.
            return string.Equals(ProtocolVersion, other.ProtocolVersion);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((InitCommand)obj);
        }

        public override int GetHashCode()
        {
            // This is consistent with Equals, which compares only ProtocolVersion. A null version
            // hashes to 0.
            return (ProtocolVersion != null ? ProtocolVersion.GetHashCode() : 0);
        }

        public static bool operator ==(InitCommand left, InitCommand right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(InitCommand left, InitCommand right)
        {
            return Equals(left, right) == false;
        }
    }
}
