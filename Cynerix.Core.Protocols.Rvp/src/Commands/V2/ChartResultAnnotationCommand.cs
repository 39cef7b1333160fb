using System;
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Exceptions;
using Cynerix.Core.Protocols.Rvp.Utilities;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{  
    /// <summary>
    ///     Command to annotate a interactive chart in 
    /// </summary>
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.ChartResultAnnotation)]
    [InteractionLevelSupport(InteractionLevel.Normal)]
    public sealed class ChartResultAnnotationCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<ChartResultAnnotationCommand>
    {
        /// <summary>
        /// Frame layout: command id byte, payload length byte, then place id, axis id, name, unit,
        /// start point and end point in that order.
        /// </summary>
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.ChartResultAnnotation;
        
        /// <summary>
        /// Smallest payload length the length byte may declare. CanAccept rejects anything below it
        /// and requires this many payload bytes plus one header byte before accepting.
        /// </summary>
        private const int MinimumValidCommandLength = 12;

        /// <summary>
        ///     Only used by the <see cref="CommandFactory"/>.
        /// </summary>
        internal ChartResultAnnotationCommand()
        {
        }

        /// <summary>
        ///     Creates a chart result annotation command with the specified parameters.
        /// </summary>
        /// <param name="placeId">Place ID.</param>
        /// <param name="axisId">Zero based Identifier of the chart axis.</param>
        /// <param name="name">Name of the chart annotation.</param>
        /// <param name="unit">Unit of the chart annotation e.g. Grad Celsius, Pascal, mmHg, etc.</param>
        /// <param name="startPoint">First point of x-axis of the annotation.</param>
        /// <param name="endPoint">Last point of x-axis of the annotation.</param>
        public ChartResultAnnotationCommand(byte placeId, byte axisId, string name, string unit, float startPoint, float endPoint)
        {
            // The fields are assigned before the range check so the exception's Data can report
            // the values that were passed in.
            PlaceId = placeId;
            AxisId = axisId;
            Name = name;
            Unit = unit;
            StartPoint = startPoint;
            EndPoint = endPoint;

            // Equal start and end points are accepted. Any comparison with NaN is false, so a NaN
            // bound is not rejected here.
            if (EndPoint < StartPoint)
            {
                throw new ArgumentOutOfRangeException("EndPoint", "The endpoint of the chart annotation must be equal or greater than the startpoint.")
                          {
                              Data =
                                  {
                                      { "PlaceID", PlaceId },
                                      { "Name", Name + " (" + Unit + ")" },
                                      { "StartPoint", StartPoint.ToString(System.Globalization.CultureInfo.InvariantCulture) },
                                      { "EndPoint", EndPoint.ToString(System.Globalization.CultureInfo.InvariantCulture) }                               
                                  }
                          };                
            }

        }

        /// <summary>
        ///     Creates a chart result annotation command with the specified parameters. 
        ///     Please Note: The chart result annotation will provide accurarcy of up to 8 digits of the point based on the assets global decimal separator (dot or comma)
        /// </summary>
        /// <param name="placeId">Place ID.</param>
        /// <param name="axisId">Zero based Identifier of the chart axis.</param>
        /// <param name="name">Name of the chart annotation.</param>
        /// <param name="unit">Unit of the chart annotation e.g. Grad Celsius, Pascal, mmHg, etc.</param>
        /// <param name="startPoint">First point of x-axis of the annotation.</param>
        /// <param name="endPoint">Last point of x-axis of the annotation.</param>
        public ChartResultAnnotationCommand(byte placeId, byte axisId, string name, string unit, double startPoint, double endPoint)
            : this(placeId, axisId, name, unit, (float)startPoint, (float)endPoint)
        {            
        }

        /// <summary>
        ///     Identifier of the chart axis. Global axes like time-based axes or temperature axes will all have assigned <see cref="AxisId"/>. The chart consists of one or multiple axes sucha as temperature, pressure, etc.
        /// </summary>
        public byte AxisId { get; private set; }

        /// <summary>
        ///     The name of the chart annotation.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        ///     The unit of the chart annotation e.g. Grad Celsius, Pascal, mmHg, etc...
        /// </summary>
        public string Unit { get; private set; }

        /// <summary>
        ///     The first index (X) of the chart annotation (=point of time / point in experiment) 
        /// </summary>
        public float StartPoint { get; private set; }

        /// <summary>
        ///     The last index (X) of the chart annotation (=point of time / point in experiment).
        /// </summary>
        public float EndPoint { get; private set; }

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
            // A short buffer yields false, not an exception. Only a declared length below the
            // minimum is treated as a protocol violation. With the minimum of 12, at least 13
            // bytes must be present.
            if (networkBytes.Length < (MinimumValidCommandLength + 1))
            {
                return false;
            }

            // Index 1 is the payload length byte. It excludes the id and length bytes, as
            // GetNetworkBytes writes commandContent.Length there.
            var telegramLength = networkBytes[1];

            if (telegramLength < MinimumValidCommandLength)
            {
                throw new RvpProtocolViolationException(string.Format("Command length of command 0x{0:X2} ({1}) was {2}.", CommandId.AsByte(), CommandId, telegramLength))
                {
                    Data =
                        {
                            { "CommandId", string.Format("{0:X2}", CommandId.AsByte()) },
                            { "CommandName", string.Format("{0}", CommandId) },
                            { "ExpectedCommandLength", 8 }, // 1 (length) + (8)x
                            { "ActualCommandLength", telegramLength },
                        }
                };
            }

            // The whole frame (id byte, length byte and declared payload) must have arrived.
            if (networkBytes.Length < telegramLength + 2)
            {
                return false;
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
            // Offset 2 skips the command id and length bytes.
            ushort offset = 2;

            // The read order must match the write order in GetNetworkBytes. Swapping any two reads
            // shifts every later field.
            PlaceId = RvByte.Deserialize(networkBytes, ref offset);
            AxisId = RvByte.Deserialize(networkBytes, ref offset);
            Name = RvString.Deserialize(networkBytes, ref offset);
            Unit = RvString.Deserialize(networkBytes, ref offset);
            StartPoint = RvSingle.Deserialize(networkBytes, ref offset);
            EndPoint = RvSingle.Deserialize(networkBytes, ref offset);
            
            // The returned offset counts the two header bytes as well, so it is the total number
            // of bytes consumed.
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
            // No format provider is given, so the floats are written with the current culture's
            // decimal separator.
            return string.Format("{0} -> placeId:{1}, {2} ({3}), axisId:{4}, start:{5}, end:{6}", GetType().Name, PlaceId, Name, Unit, AxisId, StartPoint, EndPoint);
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
            // The write order must match Accept, and each element here has a matching deserializer
            // there.
            var commandContent = PlaceId
                                     .Combine(AxisId)
                                     .Combine(RvString.Serialize(this.Name))
                                     .Combine(RvString.Serialize(this.Unit))
                                     .Combine(RvSingle.Serialize(this.StartPoint))
                                     .Combine(RvSingle.Serialize(this.EndPoint));

            // The length field is a single byte. The checked cast throws OverflowException for
            // content over 255 bytes instead of silently wrapping; for example, 300 would
            // otherwise be sent as 44.
            return ((byte)CommandId)
                .Combine(checked((byte)commandContent.Length))
                .Combine(commandContent);
        }


        public bool Equals(ChartResultAnnotationCommand other)
        {
            // other == null goes through operator ==, which uses object.Equals. That returns false
            // for a null argument before calling back here, so there is no recursion.
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Single.Equals treats two NaN values as equal, which == would not.
            return PlaceId == other.PlaceId
                && AxisId == other.AxisId
                && Name == other.Name
                && Unit == other.Unit
                && StartPoint.Equals(other.StartPoint)
                && EndPoint.Equals(other.EndPoint);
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
            // The exact type check keeps Equals symmetric, although the class is sealed.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((ChartResultAnnotationCommand)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplications wrap instead of throwing when the project builds
            // with overflow checking.
            unchecked
            {
                var hashCode = PlaceId.GetHashCode();
                hashCode = (hashCode * 397) ^ AxisId.GetHashCode();
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Unit != null ? Unit.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ StartPoint.GetHashCode();
                hashCode = (hashCode * 397) ^ EndPoint.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(ChartResultAnnotationCommand left, ChartResultAnnotationCommand right)
        {
            // The static object.Equals returns true for two nulls and false when only one is null,
            // then falls back to the virtual Equals.
            return Equals(left, right);
        }

        public static bool operator !=(ChartResultAnnotationCommand left, ChartResultAnnotationCommand right)
        {
            return Equals(left, right) == false;
        }
    }
}
