using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Exceptions;
using Cynerix.Core.Protocols.Rvp.Utilities;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{    
    /// <summary>
    ///     This command is used to notify the remote viewer that the measurement run with a specific place has finished and whether an error happened or not.
    /// </summary>
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.EndOfMeasurement)]
    [InteractionLevelSupport(InteractionLevel.Normal,InteractionLevel.Slim)]
    public sealed class EndMeasurementCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, System.IEquatable<EndMeasurementCommand>
    {
        /// <summary>
        /// Frame layout: command id, length byte 0x02, place id, error code byte, for 4 bytes in
        /// total.
        /// </summary>
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.EndOfMeasurement;

        /// <summary>
        ///     Only used by the <see cref="CommandFactory" />.
        /// </summary>
        internal EndMeasurementCommand()
        {
        }

        /// <summary>
        ///     Creates a end measurement command with the specified parameters.
        /// </summary>
        /// <param name="placeId">Place ID.</param>
        /// <param name="measurementError">The measurement error that happened.</param>
        public EndMeasurementCommand(byte placeId, ErrorCode measurementError)
        {
            PlaceId = placeId;
            MeasurementError = measurementError;
        }

        /// <summary>
        ///     The error code that happend during the Measurement -> at this time a measurement error will always abort the measurement.
        ///     A RvpProtocolViolationException is thrown when a unknown error code is retrieved.
        /// </summary>
        public ErrorCode MeasurementError { get; private set; }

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
            // Four bytes are needed for the id, length and two payload bytes. Fewer yields false
            // rather than an exception.
            if (networkBytes.Length < 4)
            {
                return false;
            }

            var telegramLength = networkBytes[1];
            // The declared length must be exactly 2. Any other value is a protocol violation even
            // when the buffer holds enough bytes.
            if (telegramLength != 2)
            {
                throw new RvpProtocolViolationException(string.Format("Command length of command 0x{0:X2} ({1}) was {2}.", CommandId.AsByte(), CommandId, telegramLength))
                {
                    Data =
                        {
                            { "CommandId", string.Format("{0:X2}", CommandId.AsByte()) },
                            { "CommandName", string.Format("{0}", CommandId) },
                            { "ExpectedCommandLength", 2 },
                            { "ActualCommandLength", telegramLength },
                        }
                };
            }
            return true;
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
            ushort offset = 2;

            PlaceId = RvByte.Deserialize(networkBytes, ref offset);
            // PlaceId is already assigned when Convert throws for an unknown code, so a failed
            // Accept leaves PlaceId updated and MeasurementError unchanged.
            var errorCode = RvByte.Deserialize(networkBytes, ref offset);
            MeasurementError = Convert(errorCode);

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
            return string.Format("{0} -> placeId:{1}, error:{2}", GetType().Name, PlaceId, MeasurementError.ToString());
        }

        /// <summary>
        ///     Place ID of the place/channel of the IM.
        /// </summary>
        public byte PlaceId { get; private set; }

        /// <summary>
        ///     Returns the command serialized as a byte array.
        /// </summary>
        /// <returns>Byte array containing the command.</returns>
        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            // The length byte written here must stay in step with the check in CanAccept.
            return new byte[]
                       {
                           CommandId.AsByte(),
                           0x02,
                           PlaceId,
                           (byte)MeasurementError
                       };
        }

        /// <summary>
        /// Enum.IsDefined requires the value's type to match the enum's underlying type. This
        /// relies on ErrorCode being backed by byte; otherwise IsDefined throws ArgumentException
        /// instead of the protocol exception.
        /// </summary>
        private ErrorCode Convert(byte rawValue)
        {
            // Only values declared in ErrorCode pass. Combinations of declared values are rejected
            // as well.
            if (System.Enum.IsDefined(typeof(ErrorCode), rawValue))
            {
                return (ErrorCode)rawValue;
            }
            throw new RvpProtocolViolationException(string.Format("Measurement error code with value {0} is not valid.", rawValue))
                      {
                          Data =
                              {
                                  { "CommandId", string.Format("{0:X2}", RemoteViewerCommand.EndOfMeasurement.AsByte()) },                             
                                  { "CommandName", string.Format("{0}", RemoteViewerCommand.EndOfMeasurement) },
                                  { "RawErrorCodeValue", rawValue },
                              }
                      };
        }

        public bool Equals(EndMeasurementCommand other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return PlaceId == other.PlaceId && MeasurementError == other.MeasurementError;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return Equals((EndMeasurementCommand)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // This is consistent with Equals, which compares only PlaceId and
                // MeasurementError.
                return (PlaceId.GetHashCode()*397) ^ (byte)MeasurementError;
            }
        }

        public static bool operator ==(EndMeasurementCommand left, EndMeasurementCommand right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(EndMeasurementCommand left, EndMeasurementCommand right)
        {
            return Equals(left, right) == false;
        }
    }
}
