using System;
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Utilities;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
	/// <summary>
	/// Implements the RVP command that communicates the statistical view of the next instance of the LANCE system (place).
	/// </summary>
	[CommandFactory.CommandIdentifier(RemoteViewerCommand.LanceInfo)]
	[InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
	public sealed class LanceInfoCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<LanceInfoCommand>
	{
		#region Private fields 
		private const RemoteViewerCommand CommandId = RemoteViewerCommand.LanceInfo;
		#endregion

		#region Constructors
		/// <summary>
		/// Leaves all fields at their defaults until Accept fills them from received bytes.
		/// </summary>
		internal LanceInfoCommand()
		{ }

		/// <summary>
		/// Constructs a new instance of <code>LanceInfoCommand</code>.
		/// </summary>
		public LanceInfoCommand(byte placeId, bool isConnected, byte batteryLevel, byte rssi, string disconnectedText)
		{
			PlaceId = placeId;
			IsConnected = isConnected;
			BatteryLevel = batteryLevel;
			Rssi = rssi;
			// DisconnectedText is not checked for null. Equality and hashing both accept a null
			// text.
			DisconnectedText = disconnectedText;
		}
		#endregion

		#region IRvpInputData members
		/// <summary>
		/// Gets the place hash-code that is the recipient of the command.
		/// </summary>
		public byte PlaceId { get; private set; }

        /// <summary>
        /// Indicates of the LANCE is in bluetooth connected state
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Gets the battery indicator in percents.
        /// </summary>
        public byte BatteryLevel { get; private set; }

		/// <summary>
		/// Gets the RSSI indicator in percents.
		/// </summary>
		public byte Rssi { get; private set; }

        

        /// <summary>
        /// Gets the custom text displayed on the disconnect screen.
        /// </summary>
        public string DisconnectedText { get; private set; }

		#endregion

		#region IRvpDeserializableCommand members

		bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
		{
			// One byte for the command ID, one byte for the payload length, followed by the payload
			//	(PlaceID, connected state, battery level, RSSI, disconnect text)
			if (networkBytes.Length < 2)
			{ return false; }

			// This only checks that the declared payload is present. Four fixed bytes plus the
			// serialized text are expected, but this is not verified here.
			byte payloadLength = networkBytes[1];
			if (networkBytes.Length < 2 + payloadLength)
			{ return false; }

			return true;
		}

		ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
		{
			// Skip the command ID and payload length

			// Deserialize into the place ID (position 2)
			ushort currentIndexInBuffer = 2;
			// Fields are read in the same order that GetNetworkBytes writes them, so changing one
			// side requires changing the other.
			PlaceId = RvByte.Deserialize(networkBytes, ref currentIndexInBuffer);

			// Deserialize connected state
			byte connectedState = RvByte.Deserialize(networkBytes, ref currentIndexInBuffer);
            // Any non-zero byte counts as connected. GetNetworkBytes writes 0xFF, so a received
            // 0x01 re-serializes as 0xFF.
            IsConnected = connectedState > 0;

			// Deserialize the battery level
			BatteryLevel = RvByte.Deserialize(networkBytes, ref currentIndexInBuffer);

			// Deserialize the RSSI level
			Rssi = RvByte.Deserialize(networkBytes, ref currentIndexInBuffer);

			// Deserialize the disconnect text
			DisconnectedText = RvString.Deserialize(networkBytes, ref currentIndexInBuffer);

			// The size of the newly populated command
			return currentIndexInBuffer;
		}
		#endregion

		#region ILoggableCommand members

		/// <summary>
		/// Battery and RSSI are printed with a percent sign but are not range-checked, so values
		/// above 100 appear exactly as given.
		/// </summary>
		public string RetrievePayloadInformation()
		{
			// Example output: 
			// placeId:12, IsConnected:False, Bat.Level:78%, RSSI:91%, Disc.text:connecting...
			return $"{GetType().Name} -> placeId:{PlaceId}, IsConnected:{IsConnected}, Bat.Level:{BatteryLevel}%, RSSI:{Rssi}%, Disc.text:{DisconnectedText}";
		}

		#endregion

		#region IRvpInputData members

		/// <summary>
		/// The four fixed bytes plus the serialized text form the payload. Its length is cast to
		/// byte, so the payload must stay within 255 bytes.
		/// </summary>
		byte[] IRvpSerializableCommand.GetNetworkBytes()
		{
			// Serialize into payload:
			// PlaceId, IsConnected, BatteryLevel, Rssi, DisconnectedText
			byte[] commandPayload =
				PlaceId.Combine(IsConnected ? (byte) 0xFF : (byte) 0x00).Combine(BatteryLevel).Combine(Rssi)
					.Combine(RvString.Serialize(DisconnectedText));
			
			// Serialize into command:
			// CommandId, PayloadLength, Payload
			return ((byte)CommandId).Combine((byte)commandPayload.Length).Combine(commandPayload);
		}
		#endregion

		#region Equality members

		/// <summary>
		/// Indicates if the current instance is equivalent to another instance of the same type.
		/// </summary>
		/// <param name="other">The other instance of the same type.</param>
		/// <returns>TRUE if the other command is equivalent to the current instance, otherwise FALSE.</returns>
		public bool Equals(LanceInfoCommand other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			// string.Equals is ordinal and treats two null texts as equal.
			return PlaceId == other.PlaceId && IsConnected == other.IsConnected && BatteryLevel == other.BatteryLevel && Rssi == other.Rssi && string.Equals(DisconnectedText, other.DisconnectedText);
		}

		/// <summary>
		/// Indicates if the current instance is equivalent to a specified object.
		/// </summary>
		/// <param name="obj">The object to compare this command with.</param>
		/// <returns>TRUE if the other object is equivalent to the current instance, otherwise FALSE.</returns>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != GetType()) return false;
			return Equals((LanceInfoCommand)obj);
		}

		/// <summary>
		/// Generates a hash-code for the current instance.
		/// </summary>
		/// <returns>The hash code for this command.</returns>
		public override int GetHashCode()
		{
			unchecked
			{
				// Each field is folded in with the multiplier 397 so that equal values in
				// different fields do not cancel out; unchecked lets the products wrap.
				var hashCode = PlaceId.GetHashCode();
				hashCode = (hashCode * 397) ^ IsConnected.GetHashCode();
				hashCode = (hashCode * 397) ^ BatteryLevel.GetHashCode();
				hashCode = (hashCode * 397) ^ Rssi.GetHashCode();
				hashCode = (hashCode * 397) ^ (DisconnectedText != null ? DisconnectedText.GetHashCode() : 0);
				return hashCode;
			}
		}

		/// <summary>
		/// Compares two <see cref="LanceInfoCommand"/> instances for equality.
		/// </summary>
		public static bool operator ==(LanceInfoCommand left, LanceInfoCommand right)
		{
			// Nulls are handled by the static object.Equals before the virtual Equals is reached.
			return Equals(left, right);
		}

		/// <summary>
		/// Compares two <see cref="LanceInfoCommand"/> instances for inequality.
		/// </summary>
		public static bool operator !=(LanceInfoCommand left, LanceInfoCommand right)
		{
			return !Equals(left, right);
		}
		#endregion
	}
}
