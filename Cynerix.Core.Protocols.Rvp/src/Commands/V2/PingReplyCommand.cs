/*
 * Carries a ping reply for one place as a three-byte frame: the command byte, a length byte fixed
 * at 1, then the place id. A receiver calls CanAccept to see whether the buffer holds a whole
 * frame, then Accept to fill PlaceId and learn how many bytes were used. A sender gets the same
 * three bytes from GetNetworkBytes. Equality and hashing rest on PlaceId alone.
 */
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Exceptions;
using Cynerix.Core.Protocols.Rvp.Utilities;
using System;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.PingReply)]
    [InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
    public sealed class PingReplyCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<PingReplyCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.PingReply;

        /// <summary>
        /// Creates an empty instance with PlaceId 0, to be filled by Accept.
        /// </summary>
        internal PingReplyCommand()
        {
        }

        public PingReplyCommand(byte placeId)
        {
            PlaceId = placeId;
        }

        #region Command interface implementation

        /// <summary>
        /// Returns false while fewer than three bytes are buffered, so the caller can wait for
        /// more. Once the header is there, any length byte other than 1 is a protocol violation
        /// rather than a partial frame, so it throws with the expected and actual lengths in Data.
        /// </summary>
        bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
        {
            if (networkBytes.Length < 3)
            {
                return false;
            }

            var length = networkBytes[1];
            if (length != 1)
            {
                throw new RvpProtocolViolationException($"Command length of command 0x{(byte) CommandId:X2} ({CommandId}) was {length}.")
                {
                    Data =
                    {
                        {"CommandId", $"{(byte) CommandId:X2}"},
                        {"CommandName", $"{CommandId}"},
                        {"ExpectedCommandLength", 1},
                        {"ActualCommandLength", length},
                    },
                };
            }

            return true;
        }

        /// <summary>
        /// Starts at index 2, after the command and length bytes, and reads the single place byte.
        /// The returned counter, 3 for a valid frame, is the number of bytes this command consumed.
        /// </summary>
        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            ushort byteCounter = 2;
            PlaceId = RvByte.Deserialize(networkBytes, ref byteCounter);
            return byteCounter;
        }

        public string RetrievePayloadInformation()
        {
            return $"{GetType().Name} -> placeId:{PlaceId}";
        }

        #endregion

        #region Element properties

        public byte PlaceId { get; private set; }

        #endregion

        /// <summary>
        /// Writes the layout Accept reads: for PlaceId 5 the result is the command byte, 1, 5.
        /// </summary>
        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            return new[]
            {
                (byte) CommandId,
                (byte) 1,
                PlaceId,
            };
        }

        #region Equality members

        public bool Equals(PingReplyCommand other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return PlaceId == other.PlaceId;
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

            return Equals((PingReplyCommand) obj);
        }

        /// <summary>
        /// Uses only PlaceId, matching Equals, so equal replies hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return PlaceId.GetHashCode();
        }

        /// <summary>
        /// Static object.Equals handles a null on either side before calling the overridden Equals,
        /// so two null operands compare equal.
        /// </summary>
        public static bool operator ==(PingReplyCommand left, PingReplyCommand right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(PingReplyCommand left, PingReplyCommand right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
