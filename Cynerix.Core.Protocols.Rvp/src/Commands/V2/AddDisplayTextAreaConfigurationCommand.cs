using System;
using System.Linq;
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Exceptions;
using Cynerix.Core.Protocols.Rvp.Utilities;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
	/// <summary>
	/// Implements the RVP command for transmitting the configuration of a display text area.
	/// </summary>
	[CommandFactory.CommandIdentifier(RemoteViewerCommand.AddDisplayTextAreaConfiguration)]
	[InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
	public sealed class AddDisplayTextAreaConfigurationCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<AddDisplayTextAreaConfigurationCommand>
	{
		#region Private fields 
		private const RemoteViewerCommand CommandId = RemoteViewerCommand.AddDisplayTextAreaConfiguration;
		#endregion

		#region Constructors
		/// <summary>
		/// Leaves PlaceId at zero and AreaConfiguration null until Accept fills them from received
		/// bytes. Logging and hashing accept the null configuration; GetNetworkBytes requires it to
		/// be set.
		/// </summary>
		internal AddDisplayTextAreaConfigurationCommand()
		{ }

		/// <summary>
		/// Constructs a new instance of <code>AddDisplayTextAreaConfigurationCommand</code>.
		/// </summary>
		/// <param name="placeId">The remote viewer place that is the recipient of the command. Please note
		/// that this should be a valid place (response or previously discovered and valid display text area place)</param>
		/// <param name="areaConfiguration">Configuration of the display text area.</param>
		public AddDisplayTextAreaConfigurationCommand(byte placeId, TextArea areaConfiguration)
		{
			PlaceId = placeId;
			AreaConfiguration = areaConfiguration;

			// PlaceId is assigned before this check so that the exception's Data can carry it.
			if (areaConfiguration == null)
			{
				throw new ArgumentNullException("areaConfiguration",
					"The display area configuration cannot be NULL.")
					{ Data = { { "PlaceID", PlaceId } } };
			}
		}
		#endregion

		#region IRvpDeserializableCommand members

		bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
		{
			// One byte for the command ID, one byte for the payload length, 
			//	three bytes for the place ID, the configuration ID and the element count, 
			//	followed by one byte per text element in the configuration
			if (networkBytes.Length < 2)
			{ return false; }

			// This only checks that the declared payload is present. For example, a payload length
			// of 5 needs at least 7 bytes. Element values are validated in Accept.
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

			// Deserialize the ID of the area configuration (position=3)
			byte areaConfigurationId = RvByte.Deserialize(networkBytes, ref currentIndexInBuffer);
			
			// Deserialize the amount of display text elements (position=4)
			byte amountOfTextElements = RvByte.Deserialize(networkBytes, ref currentIndexInBuffer);

			// A count of zero yields an area with no elements. The count is a byte, so at most 255
			// elements are read.
			var textElements = new TextItem[amountOfTextElements];
			for (int index = 0; index < amountOfTextElements; index++)
			{
				// Deserialize the next display text element ID
				TextItem nextElement =
					ConvertTextItem(RvByte.Deserialize(networkBytes, ref currentIndexInBuffer));
				textElements[index] = nextElement;
			}

			AreaConfiguration = new TextArea(areaConfigurationId, textElements);

			// The size of the newly populated command
			return currentIndexInBuffer;
		}

		private static TextItem ConvertTextItem(byte rawValue)
		{
			// Enum.IsDefined requires the value's type to match the enum's underlying type, so
			// passing a byte relies on TextItem being byte-based.
			if (Enum.IsDefined(typeof(TextItem), rawValue))
			{ return (TextItem)rawValue; }

			// An undefined value aborts parsing of the whole command instead of being cast
			// through.
			throw new RvpProtocolViolationException(string.Format("TextItem with value {0} is not valid.", rawValue))
			{ Data = { 
				{ "CommandId", string.Format("{0:X2}", CommandId.AsByte()) }, 
				{ "CommandName", string.Format("{0}", CommandId) },
				{ "RawTextItemValue", rawValue } } };
		}

		#endregion

		#region ILoggableCommand members
		/// <summary>
		/// Tolerates a null configuration, so an instance not yet filled by Accept can still be
		/// logged.
		/// </summary>
		public string RetrievePayloadInformation()
		{
			// Example output:
			// placeId:13, areaId:2, elementIds:...
			string areaConfigurationInformation = (AreaConfiguration!=null) ?
				string.Format("areaId:{0}, elementIds:{1}", 
				AreaConfiguration.Id, 
				string.Join(", ", AreaConfiguration.Elements.Select(e => string.Format("{0}", e)))) :
				"no config";
			return string.Format("{0} -> placeId:{1}, {2}", GetType().Name, PlaceId, areaConfigurationInformation);
		}
		#endregion

		#region IRvpInputData members

		/// <summary>
		/// Gets the place that is the recipient of the command.
		/// </summary>
		public byte PlaceId { get; private set; }

		/// <summary>
		/// Gets the configuration of the display text area.
		/// </summary>
		public TextArea AreaConfiguration { get; private set; }

		/// <summary>
		/// The payload is three header bytes plus one byte per element. For example, two elements
		/// give a payload of 5 bytes and a message of 7 bytes. Counts and lengths are cast to byte,
		/// so the payload must stay within 255 bytes, which allows at most 252 elements.
		/// </summary>
		byte[] IRvpSerializableCommand.GetNetworkBytes()
		{
			// Serialize into payload:
			// PlaceId, AreaId, NumberOfElements, Element1...ElementN
			byte[] commandPayload = PlaceId.Combine(AreaConfiguration.Id).
				Combine((byte)AreaConfiguration.Elements.Length);
			foreach (var displayTextElement in AreaConfiguration.Elements)
			{ commandPayload = commandPayload.Combine((byte)displayTextElement); }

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
		public bool Equals(AddDisplayTextAreaConfigurationCommand other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			return PlaceId == other.PlaceId && AreaConfiguration == other.AreaConfiguration;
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
			// Requires the exact runtime type, which keeps Equals symmetric.
			if (obj.GetType() != GetType()) return false;
			return Equals((AddDisplayTextAreaConfigurationCommand)obj);
		}

		/// <summary>
		/// Calculates the hash code for the current command.
		/// </summary>
		/// <returns>The hash code for this command.</returns>
		public override int GetHashCode()
		{
			unchecked
			{
				// Multiplying by 397 before the XOR keeps the two parts from combining
				// symmetrically.
				return (PlaceId.GetHashCode() * 397) ^ (AreaConfiguration != null ? AreaConfiguration.GetHashCode() : 0);
			}
		}

		/// <summary>
		/// Compares two <see cref="AddDisplayTextAreaConfigurationCommand"/> instances for equality.
		/// </summary>
		public static bool operator ==(AddDisplayTextAreaConfigurationCommand left, AddDisplayTextAreaConfigurationCommand right)
		{
			// The static object.Equals returns true for two nulls and false for one null;
			// otherwise it calls the virtual Equals.
			return Equals(left, right);
		}

		/// <summary>
		/// Compares two <see cref="AddDisplayTextAreaConfigurationCommand"/> instances for inequality.
		/// </summary>
		public static bool operator !=(AddDisplayTextAreaConfigurationCommand left, AddDisplayTextAreaConfigurationCommand right)
		{
			return !Equals(left, right);
		}
		#endregion
	}
}
