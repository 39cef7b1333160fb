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
	/// Implements the RVP command that updates the signalization elements. Utilize this command to advance the viewer's signalization state.
	/// </summary>
	[CommandFactory.CommandIdentifier(RemoteViewerCommand.SignalizationAdvanced)]
	[InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
	public sealed class SignalizationAdvancedCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<SignalizationAdvancedCommand>
	{
		/// <summary>
		/// The command ID associated with the prototype.
		/// </summary>
		private const RemoteViewerCommand CommandId = RemoteViewerCommand.SignalizationAdvanced;

        /// <summary>
        /// Multiplier that converts blink duration into milliseconds
        /// </summary>
        private static readonly uint BlinkDurationMultiplier = 320;

        /// <summary>
        /// Max blink duration
        /// </summary>
        private static readonly uint MaxBlinkDuration = 255*BlinkDurationMultiplier;

		#region Constructors
	    /// <summary>
	    /// Leaves the elements null and the duration zero until Accept fills them. The
	    /// constructor's checks are not applied on this path.
	    /// </summary>
	    internal SignalizationAdvancedCommand()
		{ }

		/// <summary>
		/// Constructs a new instance of <code>SignalizationAdvancedCommand</code>.
		/// </summary>
		/// <param name="placeId">The remote viewer place that is the recipient of the command. Please note
		/// that this should be a valid place (response or previously discovered and valid display text area place)</param>
        /// <param name="blinkDuration">The duration of the blinking in active state, also relevant for the animated blinking in the indecisive state.</param>
		/// <param name="signalizationElements">Array of signalization elements that are recipients of the command.</param>
        public SignalizationAdvancedCommand(byte placeId, byte blinkDuration, SignalizationElement[] signalizationElements):this(placeId, TimeSpan.FromMilliseconds(blinkDuration*BlinkDurationMultiplier), signalizationElements)
	    {
	    }

        /// <summary>
        /// Constructs a new instance of <code>SignalizationAdvancedCommand</code>.
        /// </summary>
        /// <param name="placeId">The remote viewer place that is the recipient of the command. Please note
        /// that this should be a valid place (response or previously discovered and valid display text area place)</param>
        /// <param name="blinkDuration">The duration of the blinking in active state, also relevant for the animated blinking in the indecisive state.</param>
        /// <param name="signalizationElements">Array of signalization elements that are recipients of the command.</param>
        public SignalizationAdvancedCommand(byte placeId, TimeSpan blinkDuration, SignalizationElement[] signalizationElements)
        {
            PlaceId = placeId;
            BlinkDuration = blinkDuration;
            SignalizationElements = signalizationElements;

            // Blink duration travels as a byte in units of 320 ms, so the limit is 255 × 320 =
            // 81600 ms. For example, a byte of 3 means 960 ms.
            if (BlinkDuration.TotalMilliseconds > MaxBlinkDuration)
            {
                throw new ArgumentOutOfRangeException("blinkDuration", BlinkDuration.TotalMilliseconds, $"The blink duration value may not exceed {MaxBlinkDuration}ms.")
                { Data = { { "PlaceID", PlaceId } } };
            }

            // The range check runs first because it does not need the elements. PlaceId is already
            // set, so every exception's Data can carry it.
            if (signalizationElements == null)
            {
                throw new ArgumentNullException("signalizationElements",
                    "The collection of updated signalization elements cannot be NULL.")
                    { Data = { { "PlaceID", PlaceId } } };
            }

            if (!signalizationElements.Any())
            {
                throw new ArgumentException("The collection of updated signalization elements cannot be empty.",
                    "signalizationElements")
                    { Data = { { "PlaceID", PlaceId } } };
            }

            // Elements are grouped by Type, and each type may appear only once. All repeated types
            // are listed both in the message and in Data.
            var duplicateElements = signalizationElements.GroupBy(lc => lc.Type).
                Select(gr => new { SignalizationElement = gr.Key, Amount = gr.Count() }).
                Where(vc => vc.Amount > 1).Select(s => s.SignalizationElement.ToString()).ToArray();

            if (duplicateElements.Any())
            {
                throw new ArgumentException("There are duplicate signalization elements to update. (" +
                    string.Join(", ", duplicateElements) + ")")
                    { Data = { { "PlaceID", PlaceId }, { "DuplicateSignalizationElements", string.Join(", ", duplicateElements) } } };
            }
		}
		#endregion

		#region IRvpDeserializableCommand members

		bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
		{
			// One byte for the command ID, one byte for the payload length + one byte for the place ID + one data set per element
			if (networkBytes.Length < 2)
			{ return false; }

			// This only checks that the declared payload is present. Element values are checked in
			// Accept.
			byte payloadLength = networkBytes[1];
			if (networkBytes.Length < 2 + payloadLength)
			{ return false; }

			return true;
		}

		/// <summary>
		/// Reads the place, the blink duration, the count and then three bytes per element,
		/// mirroring GetNetworkBytes. The duration byte is scaled by 320; for example, 4 becomes
		/// 1280 ms.
		/// </summary>
		ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
		{
			// Skip the command ID and payload length

			// Deserialize into the place ID (position 2)
			ushort currentIndexInBuffer = 2;
			PlaceId = RvByte.Deserialize(networkBytes, ref currentIndexInBuffer);

            // Deserialize into the blink duration
            BlinkDuration = TimeSpan.FromMilliseconds(RvByte.Deserialize(networkBytes, ref currentIndexInBuffer) * BlinkDurationMultiplier);

			// Deserialize the amount of signalization elements (position=4)
			byte amountOfSignalizationElements = RvByte.Deserialize(networkBytes, ref currentIndexInBuffer);

			// The count byte allows up to 255 elements of three bytes each: type, state and blink
			// count. A zero count and duplicate types are accepted here, because the constructor's
			// checks are not run.
			SignalizationElements = new SignalizationElement[amountOfSignalizationElements];
			for (int index = 0; index < amountOfSignalizationElements; index++)
			{
				// Deserialize the Signalization element type
				var nextType = RvByte.Deserialize(networkBytes, ref currentIndexInBuffer);
				// Deserialize the Signalization element state
				var nextState = RvByte.Deserialize(networkBytes, ref currentIndexInBuffer);
				// Deserialize the Signalization element blink count
				var nextBlinkCount = RvByte.Deserialize(networkBytes, ref currentIndexInBuffer);

				// Type and state are validated before the element is built. An invalid byte aborts
				// the whole command.
				SignalizationElements[index] = new SignalizationElement(ConvertSignalizationType(nextType), 
					ConvertSignalizationState(nextState), nextBlinkCount);
			}

			// The size of the newly populated command
			return currentIndexInBuffer;
		}

		private static SignalizationType ConvertSignalizationType(byte rawValue)
		{
			// Enum.IsDefined requires a value of the enum's underlying type, so passing a byte
			// relies on SignalizationType being byte-based.
			if (Enum.IsDefined(typeof(SignalizationType), rawValue))
			{ return (SignalizationType)rawValue; }

			throw new RvpProtocolViolationException(string.Format("Signalization type with value {0} is not valid.", 
				rawValue))
			{ Data = { 
				{ "CommandId", string.Format("{0:X2}", CommandId.AsByte()) }, 
				{ "CommandName", string.Format("{0}", CommandId) },
				{ "RawSignalizationTypeValue", rawValue } } };
		}

		private static SignalizationState ConvertSignalizationState(byte rawValue)
		{
			if (Enum.IsDefined(typeof(SignalizationState), rawValue))
			{
				var value = (SignalizationState)rawValue;
				// Only Off and On are accepted from the wire. Any other defined state is rejected
				// in the same way as an undefined value.
				if (value == SignalizationState.Off || value == SignalizationState.On)
				{ return value; }
			}

			throw new RvpProtocolViolationException(string.Format("Signalization state with value {0} is not valid.", 
				rawValue))
			{ Data = { 
				{ "CommandId", string.Format("{0:X2}", CommandId.AsByte()) }, 
				{ "CommandName", string.Format("{0}", CommandId) },
				{ "RawSignalizationStateValue", rawValue } } };
		}
		
		#endregion

		#region ILoggableCommand members
		/// <summary>
		/// Tolerates null elements, so an instance not yet filled by Accept can still be logged.
		/// </summary>
		public string RetrievePayloadInformation()
		{
			// Example output: 
			// placeId:13, signalization elements:Day (On in 1 blinks), Green (On in 3 blinks)
			string signalizationElementInformation = (SignalizationElements != null) ? 
				string.Join(", ", SignalizationElements.Select(l => string.Format("{0} ({1} in {2} blinks)",
				l.Type, l.EndState, l.BlinkCount))) : "none";
			return string.Format("{0} -> placeId:{1}, signalization elements:{2}", GetType().Name, PlaceId, signalizationElementInformation);
		}
		#endregion

		#region IRvpInputData members

		/// <summary>
		/// Gets the place that is the recipient of the command.
		/// </summary>
		public byte PlaceId { get; private set; }

		/// <summary>
		/// Gets the collection of updated signalization elements.
		/// </summary>
        public SignalizationElement[] SignalizationElements { get; private set; }
        
        /// <summary>
		/// Gets the blink duration -number of milliseconds.
		/// </summary>
		public TimeSpan BlinkDuration { get; private set; }

		/// <summary>
		/// Requires non-null elements. The payload is three bytes plus three per element; for
		/// example, two elements give 9 bytes. The byte-cast length limits this to 84 elements (3 +
		/// 3 × 84 = 255).
		/// </summary>
		byte[] IRvpSerializableCommand.GetNetworkBytes()
		{
		    // The duration is rounded to the nearest 320 ms unit using banker's rounding, so
		    // values that are not multiples of 320 do not survive a round trip. For example: 1000
		    // ms → 3.125 → 3 → 960 ms; 480 ms → 1.5 → 2; 800 ms → 2.5 → 2.
		    byte blinkDurationToUse = (byte) Math.Round(BlinkDuration.TotalMilliseconds/BlinkDurationMultiplier);
            // Serialize into payload:
			// PlaceId, BlinkDuration, AmountOfSignalizationElements
		    byte[] commandPayload = PlaceId.Combine(blinkDurationToUse).Combine((byte)SignalizationElements.Length);
			foreach (var signalizationElement in SignalizationElements)
			{ commandPayload = commandPayload.Combine((byte)signalizationElement.Type).
				Combine((byte)signalizationElement.EndState).Combine(signalizationElement.BlinkCount); }
			
			// Serialize into command:
			// CommandId, PayloadLength, Payload
			return ((byte) CommandId).Combine((byte)commandPayload.Length).Combine(commandPayload);
		}
		#endregion

		#region Equality members
		/// <summary>
		/// Indicates if the current instance is equivalent to another instance of the same type.
		/// </summary>
		/// <param name="other">The other instance of the same type.</param>
		/// <returns>TRUE if the other command is equivalent to the current instance, otherwise FALSE.</returns>
		public bool Equals(SignalizationAdvancedCommand other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			// Arrays are compared element by element in order, using each element's Equals. The
			// same elements in a different order are unequal.
			return PlaceId == other.PlaceId && 
				StructuralComparisons.StructuralEqualityComparer.Equals(SignalizationElements, other.SignalizationElements) && 
                BlinkDuration == other.BlinkDuration;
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
			return Equals((SignalizationAdvancedCommand)obj);
		}

		/// <summary>
		/// Calculates the hash code for the current command.
		/// </summary>
		/// <returns>The hash code for this command.</returns>
		public override int GetHashCode()
		{
			unchecked
			{
				// The structural hash matches the structural comparison in Equals, so equal
				// commands produce equal hashes.
				var hashCode = (SignalizationElements != null ? StructuralComparisons.StructuralEqualityComparer.GetHashCode(SignalizationElements) : 0);
				hashCode = (hashCode * 397) ^ BlinkDuration.GetHashCode();
				hashCode = (hashCode*397) ^ PlaceId.GetHashCode();
				return hashCode;
			}
		}

		/// <summary>
		/// Compares two <see cref="SignalizationAdvancedCommand"/> instances for equality.
		/// </summary>
		public static bool operator ==(SignalizationAdvancedCommand left, SignalizationAdvancedCommand right)
		{
			return Equals(left, right);
		}

		/// <summary>
		/// Compares two <see cref="SignalizationAdvancedCommand"/> instances for inequality.
		/// </summary>
		public static bool operator !=(SignalizationAdvancedCommand left, SignalizationAdvancedCommand right)
		{
			return !Equals(left, right);
		}
		#endregion
	}
}
