/*
 * Reports the interaction level in a three-byte frame: command, length 1, level byte. Unlike the
 * place commands, it carries no place id. On receipt the level byte goes through ConvertLevel,
 * which accepts only values that name an InteractionLevel member and throws otherwise. Equality
 * and the hash use the level alone.
 */
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Exceptions;
using Cynerix.Core.Protocols.Rvp.Utilities;
using System;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.ReplyInteractionLevel)]
    [InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
    public sealed class ReplyInteractionLevelCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpInputData, IRvpSerializableCommand, IEquatable<ReplyInteractionLevelCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.ReplyInteractionLevel;

        internal ReplyInteractionLevelCommand()
        {
        }

        public ReplyInteractionLevelCommand(InteractionLevel interactionLevel)
        {
            InteractionLevel = interactionLevel;
        }

        #region Element properties

        public InteractionLevel InteractionLevel { get; private set; }

        #endregion

        #region Command interface implementation

        /// <summary>
        /// Returns false until three bytes are buffered. After that, a length byte other than 1
        /// throws, since the payload is exactly one level byte.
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

        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            ushort byteCounter = 2;

            // ConvertLevel throws before the property is assigned, so on a bad byte
            // InteractionLevel keeps its earlier value.
            var rawLevel = RvByte.Deserialize(networkBytes, ref byteCounter);
            InteractionLevel = ConvertLevel(rawLevel);

            return byteCounter;
        }

        public string RetrievePayloadInformation()
        {
            return GetType().Name + " -> level:" + InteractionLevel;
        }

        #endregion

        /// <summary>
        /// Sends the level's numeric value as the single payload byte, the form ConvertLevel reads
        /// back.
        /// </summary>
        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            return new[]
            {
                (byte) CommandId,
                (byte) 1,
                (byte) InteractionLevel,
            };
        }

        #region Private helper

        /// <summary>
        /// Enum.IsDefined accepts only values declared as InteractionLevel members. Any other byte
        /// raises a protocol violation with the raw value in Data.
        /// </summary>
        private static InteractionLevel ConvertLevel(byte rawValue)
        {
            if (Enum.IsDefined(typeof (InteractionLevel), rawValue))
            {
                return (InteractionLevel) rawValue;
            }

            throw new RvpProtocolViolationException($"Interaction level with value {rawValue} is not valid.")
            {
                Data =
                {
                    {"CommandId", $"{(byte) RemoteViewerCommand.ReplyInteractionLevel:X2}"},
                    {"CommandName", $"{RemoteViewerCommand.ReplyInteractionLevel}"},
                    {"RawInteractionLevelValue", rawValue},
                },
            };
        }

        #endregion

        #region Equality members

        public bool Equals(ReplyInteractionLevelCommand other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return InteractionLevel == other.InteractionLevel;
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

            return Equals((ReplyInteractionLevelCommand) obj);
        }

        /// <summary>
        /// The level's numeric value is the hash, so equal levels hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return (byte)InteractionLevel;
        }

        /// <summary>
        /// Static object.Equals handles nulls before delegating to the overridden Equals.
        /// </summary>
        public static bool operator ==(ReplyInteractionLevelCommand left, ReplyInteractionLevelCommand right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ReplyInteractionLevelCommand left, ReplyInteractionLevelCommand right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
