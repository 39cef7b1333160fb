using System;
using System.Collections;
using System.Linq;
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Exceptions;
using Cynerix.Core.Protocols.Rvp.Utilities;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    /// <summary>
    ///     Command enables the medical device to set up the display configuration for chart-based protocols.
    /// </summary>
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.ChartConfiguration)]
    [InteractionLevelSupport(InteractionLevel.Normal)]
    public sealed class ChartConfigurationCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData,
        IRvpSerializableCommand, IEquatable<ChartConfigurationCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.ChartConfiguration;

        /// <summary>
        ///     Empty default constructor.
        /// </summary>
        internal ChartConfigurationCommand()
        {
        }

        /// <summary>
        ///     Constructor with parameter.
        /// </summary>
        /// <param name="placeId"> Place/Temperature block to which the data belongs </param>
        /// <param name="xAxis"> X axis configuration </param>
        /// <param name="yAxisConfigurations"> Y axes configuration </param>
        /// <exception cref="System.ArgumentNullException">Thrown when the given X axis configuration is NULL.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">Thrown when X axis configuration is invalid.</exception>
        /// <exception cref="System.ArgumentNullException">
        ///     Thrown when the given collection of Y axis configurations is
        ///     NULL.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        ///     Thrown when the given collection of Y axis configurations is
        ///     empty.
        /// </exception>
        public ChartConfigurationCommand(byte placeId, XAxisConfiguration xAxis,
            YAxisConfiguration[] yAxisConfigurations)
        {
            // Values are stored before validation so the exceptions can report PlaceId. A failed
            // check still aborts construction.
            this.PlaceId = placeId;
            this.XAxis = xAxis;
            this.YAxisConfigurations = yAxisConfigurations;

            if (xAxis == null)
            {
                throw new ArgumentNullException(nameof(xAxis), "The X axis configuration cannot be NULL.")
                {Data = {{"PlaceID", this.PlaceId}}};
            }
            // Only a maximum below the minimum is rejected; equal minimum and maximum pass.
            if (xAxis.Maximum < xAxis.Minimum)
            {
                throw new ArgumentOutOfRangeException("xAxis.Maximum",
                    "The X axis maximum value must be greater than the minimum value.")
                {
                    Data =
                    {
                        {"PlaceID", this.PlaceId},
                        {"xAxis.Minimum", xAxis.Minimum},
                        {"xAxis.Maximum", xAxis.Maximum}
                    }
                };
            }
            if (yAxisConfigurations == null)
            {
                throw new ArgumentNullException(nameof(yAxisConfigurations), "The Y axis configurations cannot be NULL.")
                {Data = {{"PlaceID", this.PlaceId}}};
            }
            // Only null and empty are rejected. Y axis ranges, ids and channel ids are not checked
            // here.
            if (!yAxisConfigurations.Any())
            {
                throw new ArgumentException("The Y axis configurations cannot be empty.", nameof(yAxisConfigurations))
                {Data = {{"PlaceID", this.PlaceId}}};
            }
        }

        /// <summary>
        ///     X axis configuration.
        /// </summary>
        public XAxisConfiguration XAxis { get; private set; }

        /// <summary>
        ///     Collection of Y axis configration objects.
        /// </summary>
        public YAxisConfiguration[] YAxisConfigurations { get; private set; }

        // Deserializable commands will provide the implementation for the busy check and accept
        // methods with the IRvpDeserializableCommand interface.
        bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
        {
            if (networkBytes.Length < 2)
            {
                return false; // Command length information is missing.
            }
            // The length byte counts only the payload after the id and length bytes. A value of 20
            // needs at least 22 bytes.
            byte commandLength = networkBytes[1];
            // Total number of bytes we need to see:
            //    Command Byte(CommandID), Command length(1B),
            //          payload(1B PlaceID + other)
            return networkBytes.Length >= 2 + commandLength;
        }

        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            ushort startIndex = 2; // command id and command length has already been checked.

            this.PlaceId = RvByte.Deserialize(networkBytes, ref startIndex);

            // The wire order is minimum, maximum, label format, overflow mode, name, unit, and it
            // must match GetNetworkBytes. The XAxisConfiguration constructor takes these in a
            // different order.
            short xMinimum = RvInt16.Deserialize(networkBytes, ref startIndex);
            short xMaximum = RvInt16.Deserialize(networkBytes, ref startIndex);
            byte rawXLabelFormat = RvByte.Deserialize(networkBytes, ref startIndex);
            byte rawXOverflow = RvByte.Deserialize(networkBytes, ref startIndex);
            string xName = RvString.Deserialize(networkBytes, ref startIndex);
            string xUnit = RvString.Deserialize(networkBytes, ref startIndex);

            this.XAxis = new XAxisConfiguration(xMinimum, xMaximum, xName, xUnit, ConvertLabelFormat(rawXLabelFormat), ConvertOverflow(rawXOverflow));

            // Determine the amount of Y Axis configurations we expect in the packet.
            byte yAxesCount = RvByte.Deserialize(networkBytes, ref startIndex);
            // A count of zero yields an empty array here, even though the constructor rejects an
            // empty collection.
            this.YAxisConfigurations = new YAxisConfiguration[yAxesCount];

            for (int i = 0; i < yAxesCount; i++)
            {
                // Each Y axis is id, channel id, a 16-bit minimum, a 16-bit maximum and a flag
                // byte, in that order.
                byte yId = RvByte.Deserialize(networkBytes, ref startIndex);
                byte channelId = RvByte.Deserialize(networkBytes, ref startIndex);
                short yMinimum = RvInt16.Deserialize(networkBytes, ref startIndex);
                short yMaximum = RvInt16.Deserialize(networkBytes, ref startIndex);
                byte rawPlaceRightOfChart = RvByte.Deserialize(networkBytes, ref startIndex);

                // Any non-zero byte reads as true, but GetNetworkBytes writes 0xFF for true. A
                // received 0x01 is therefore sent back as 0xFF.
                bool placeRightOfChart = rawPlaceRightOfChart > 0; // whatever 00h, 01h - FFh (255d) may mean ...
                this.YAxisConfigurations[i] = new YAxisConfiguration(yId, channelId, yMinimum, yMaximum, placeRightOfChart);
            }

            // The returned index is the total number of bytes consumed, counting the two header
            // bytes.
            return startIndex;
        }

        /// <summary>
        ///     Method provides information about the payload data which was sent or received with this command.
        ///     Method is helpful for printing log messages.
        /// </summary>
        /// <returns> A string that contains all information about the payload of this command. </returns>
        public string RetrievePayloadInformation()
        {
            // XAxis and YAxisConfigurations are null on an instance from the internal constructor
            // until Accept runs, which is why both have fallbacks.
            string xAxis = this.XAxis != null
                ? $"X:{this.XAxis.Name} ({this.XAxis.Unit}) -> xMin:{this.XAxis.Minimum}, xMax:{this.XAxis.Maximum}, label:{this.XAxis.LabelFormat}, overflow:{this.XAxis.OverflowMode}"
                : "No X axis";

            string yAxes = this.YAxisConfigurations != null
                ? string.Join(", ",
                    this.YAxisConfigurations.Select(y =>
                        $"[axisId:{y.Id}, channelId:{y.ChannelId}, min:{y.Minimum}, max:{y.Maximum}, rightOfChart:{y.PlaceRightOfChart}]"))
                : "none";

            return $"{this.GetType().Name} -> placeId:{this.PlaceId}, {xAxis}, YAxes:{yAxes}";
        }

        /// <summary>
        ///     Place ID.
        /// </summary>
        public byte PlaceId { get; private set; }

        /// <summary>
        /// The payload order is PlaceId, the X axis fields in the same order Accept reads them, the
        /// Y axis count, then each Y axis.
        /// </summary>
        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            // First, serialize the command payload
            byte[] networkBytes = this.PlaceId.Combine(RvInt16.Serialize(this.XAxis.Minimum)
                    .Combine(RvInt16.Serialize(this.XAxis.Maximum)).Combine((byte)this.XAxis.LabelFormat)
                    .Combine((byte)this.XAxis.OverflowMode).Combine(RvString.Serialize(this.XAxis.Name))
                    .Combine(RvString.Serialize(this.XAxis.Unit)).Combine(checked((byte)this.YAxisConfigurations.Length)));

            // Each Y axis adds a fixed block of bytes. Together with the X axis fields and both
            // strings, the payload must stay within 255 bytes, or the checked length cast below
            // throws OverflowException.
            foreach (YAxisConfiguration y in this.YAxisConfigurations)
            {
                networkBytes = networkBytes.Combine(y.Id).Combine(y.ChannelId)
                    .Combine(RvInt16.Serialize(y.Minimum)).Combine(RvInt16.Serialize(y.Maximum)).Combine(y.PlaceRightOfChart ? (byte) 0xFF : (byte) 0x00);
            }

            // Then, prefix the command
            return ((byte) CommandId).Combine(checked((byte) networkBytes.Length)).Combine(networkBytes);
        }

        /// <summary>
        /// Static because it only uses the constant CommandId for exception data.
        /// </summary>
        private static XAxisLabelFormat ConvertLabelFormat(byte rawValue)
        {
            // Passing a byte to Enum.IsDefined requires XAxisLabelFormat to have byte as its
            // underlying type; otherwise it throws ArgumentException.
            if (Enum.IsDefined(typeof(XAxisLabelFormat), rawValue))
            {
                return (XAxisLabelFormat) rawValue;
            }

            throw new RvpProtocolViolationException(
                    $"X axis label format with value {rawValue} is not valid.")
            {
                Data =
                {
                    {"CommandId", $"{CommandId.AsByte():X2}"},
                    {"CommandName", $"{CommandId}"},
                    {"RawXAxisLabelFormatValue", rawValue}
                }
            };
        }

        private static AxisOverflowMode ConvertOverflow(byte rawValue)
        {
            // The same byte underlying-type rule applies to AxisOverflowMode.
            if (Enum.IsDefined(typeof(AxisOverflowMode), rawValue))
            {
                return (AxisOverflowMode) rawValue;
            }

            throw new RvpProtocolViolationException(
                    $"Axis overflow mode with value {rawValue} is not valid.")
            {
                Data =
                {
                    {"CommandId", $"{CommandId.AsByte():X2}"},
                    {"CommandName", $"{CommandId}"},
                    {"RawAxisOverflowModeValue", rawValue}
                }
            };
        }

        /// <inheritdoc />
        public bool Equals(ChartConfigurationCommand other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // XAxis compares through XAxisConfiguration's own Equals. Y axes compare element by
            // element, in order, through YAxisConfiguration's Equals.
            return this.PlaceId == other.PlaceId && Equals(this.XAxis, other.XAxis) && StructuralComparisons.StructuralEqualityComparer.Equals(this.YAxisConfigurations, other.YAxisConfigurations);
        }

        /// <inheritdoc />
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

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((ChartConfigurationCommand) obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = this.PlaceId.GetHashCode();
                // Null members hash as 0, matching how Equals treats two null members as equal.
                hashCode = (hashCode * 397) ^ (this.XAxis != null ? this.XAxis.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.YAxisConfigurations != null ? StructuralComparisons.StructuralEqualityComparer.GetHashCode(this.YAxisConfigurations) : 0);

                return hashCode;
            }
        }

        /// <summary>
        /// Equality operator
        /// </summary>
        /// <param name="left">Left operand</param>
        /// <param name="right">Right operand</param>
        /// <returns>True if operands are equal, false otherwise</returns>
        public static bool operator ==(ChartConfigurationCommand left, ChartConfigurationCommand right)
        {
            // Static object.Equals handles null operands before calling the override.
            return Equals(left, right);
        }

        /// <summary>
        /// Non-equality operator
        /// </summary>
        /// <param name="left">Left operand</param>
        /// <param name="right">Right operand</param>
        /// <returns>True if operands are not equal, false otherwise</returns>
        public static bool operator !=(ChartConfigurationCommand left, ChartConfigurationCommand right)
        {
            return !Equals(left, right);
        }
    }
}
