using System;
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Utilities;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
	/// <summary>
	/// Implements the RVP command that sets the heat number value in the viewer.
	/// </summary>
	[CommandFactory.CommandIdentifier(RemoteViewerCommand.HeatNumber)]
	[InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
	public sealed class SetHeatNumberCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<SetHeatNumberCommand>
	{
		#region Private fields 

		private const RemoteViewerCommand CommandId = RemoteViewerCommand.HeatNumber;

		#endregion

		#region Constructors
		/// <summary>
		/// Leaves the fields at their defaults until Accept fills them from received bytes.
		/// </summary>
		internal SetHeatNumberCommand()
		{ }

		/// <summary>
		/// Constructs a new instance of <code>SetHeatNumberCommand</code>.
		/// </summary>
		public SetHeatNumberCommand(byte placeId, string value, bool isCheckmate)
		{
			PlaceId = placeId;
			Value = value;
		    // IsCheckmate has a public setter and takes part in equality and hashing, so changing
		    // it after construction changes both.
		    IsCheckmate = isCheckmate;
        }
		#endregion

		#region IRvpInputData members

		/// <summary>
		/// Gets the heat number value.
		/// </summary>
		public string Value { get; private set; }

	    /// <summary>
	    /// Get or sets if the measurement was checkmated (true) or not (false).
	    /// </summary>
	    public bool IsCheckmate { get; set; }

		#endregion

		#region IRvpDeserializableCommand members

		bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
		{
			// One byte for the command ID, one byte for the payload length. 
			// As a third byte the PlaceID will be available.
			// The fourth byte is the is-checkmate indicator and the variable-length value will follow after that.
			if (networkBytes.Length < 2)
			{ return false; }

			// This only checks that the declared payload is present. The place, the checkmate byte
			// and the text are read in Accept.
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
			PlaceId = RvByte.Deserialize(networkBytes, ref currentIndexInBuffer);

            // Deserialize is-checkmate state (position=3)
		    IsCheckmate = RvByte.Deserialize(networkBytes, ref currentIndexInBuffer) > 0;

			// Deserialize into a string (position 4 to the end of string off)
			Value = RvString.Deserialize(networkBytes, ref currentIndexInBuffer);

			// The size of the newly populated command
			return currentIndexInBuffer;
		}
		#endregion

		#region ILoggableCommand members

		/// <summary>
		/// IsCheckmate is not included in the log line.
		/// </summary>
		public string RetrievePayloadInformation()
		{
			// Example output: 
			// placeId:12, heatnumber:A12-345
			return $"{GetType().Name} -> placeId:{PlaceId}, heatnumber:{Value}";
		}
		#endregion

		#region IRvpInputData members

		/// <summary>
		/// Gets the place hash-code that is the recipient of the command.
		/// </summary>
		public byte PlaceId { get; private set; }

		/// <summary>
		/// The checkmate byte precedes the text and must stay in that position to match Accept. The
		/// payload length is cast to byte, so two bytes plus the serialized text must fit within
		/// 255.
		/// </summary>
		byte[] IRvpSerializableCommand.GetNetworkBytes()
		{
			// Serialize into payload:
			//		PlaceId (1 byte), IsCheckmate (1 byte), Value
			byte[] commandPayload = PlaceId.Combine(IsCheckmate ? (byte)0xFF : (byte)0x00).Combine(RvString.Serialize(Value));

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
		public bool Equals(SetHeatNumberCommand other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			// Value is compared ordinally, and two null values count as equal.
			return PlaceId == other.PlaceId && IsCheckmate == other.IsCheckmate && string.Equals(Value, other.Value);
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
			return Equals((SetHeatNumberCommand)obj);
		}

		/// <summary>
		/// Calculates the hash code for the current command.
		/// </summary>
		/// <returns>The hash code for this command.</returns>
		public override int GetHashCode()
		{
			unchecked
			{
				// IsCheckmate is XORed in without a multiplier. Its hash is 0 or 1, so it only
				// flips the lowest bit.
				return (PlaceId.GetHashCode() * 397) ^ (Value != null ? Value.GetHashCode() : 0) ^ IsCheckmate.GetHashCode();
			}
		}

		/// <summary>
		/// Compares two <see cref="SetHeatNumberCommand"/> instances for equality.
		/// </summary>
		public static bool operator ==(SetHeatNumberCommand left, SetHeatNumberCommand right)
		{
			return Equals(left, right);
		}

		/// <summary>
		/// Compares two <see cref="SetHeatNumberCommand"/> instances for inequality.
		/// </summary>
		public static bool operator !=(SetHeatNumberCommand left, SetHeatNumberCommand right)
		{
			return !Equals(left, right);
		}
		#endregion
	}
}
