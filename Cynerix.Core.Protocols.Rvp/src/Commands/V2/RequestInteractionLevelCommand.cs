/*
 * Asks the peer for its interaction level. The command has no payload, so its frame is just the
 * command byte and a length byte of 0. Because it has no state, every non-null instance compares
 * equal to any other and all share hash code 0.
 */
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using System;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.RequestInteractionLevel)]
    [InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
    public class RequestInteractionLevelCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpInputData, IRvpSerializableCommand, IEquatable<RequestInteractionLevelCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.RequestInteractionLevel;

        #region Command interface implementation

        /// <summary>
        /// Accepts once the header and any declared payload bytes are buffered; the length byte is
        /// not required to be 0 here.
        /// </summary>
        bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
        {
            if (networkBytes.Length < 2)
            {
                return false;
            }

            var length = networkBytes[1];
            if (networkBytes.Length < 2 + length)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// There is nothing to read, so it returns 2 and reports only the header as consumed.
        /// </summary>
        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            ushort byteCounter = 2;
            return byteCounter;
        }

        /// <summary>
        /// Only the type name is logged because there is no payload.
        /// </summary>
        public string RetrievePayloadInformation()
        {
            return GetType().Name ?? "";
        }

        #endregion

        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            return new[]
            {
                (byte) CommandId,
                (byte) 0,
            };
        }

        #region Equality members

        /// <summary>
        /// With no fields to compare, any non-null instance is equal.
        /// </summary>
        public bool Equals(RequestInteractionLevelCommand other)
        {
            if (other is null)
            {
                return false;
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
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

            return Equals((RequestInteractionLevelCommand) obj);
        }

        /// <summary>
        /// The hash is a constant, consistent with every instance being equal.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// Static object.Equals handles nulls before delegating to the overridden Equals.
        /// </summary>
        public static bool operator ==(RequestInteractionLevelCommand left, RequestInteractionLevelCommand right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(RequestInteractionLevelCommand left, RequestInteractionLevelCommand right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
