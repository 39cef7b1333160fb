using System;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// A lamp update: the lamp blinks <see cref="BlinkCount"/> times and then stays in its end state.
    /// </summary>
    public sealed class SignalizationElement : IEquatable<SignalizationElement>
    {
        public SignalizationElement(SignalizationType type, SignalizationState endState, byte blinkCount)
        {
            Type = type;
            EndState = endState;
            BlinkCount = blinkCount;
        }

        public SignalizationType Type { get; }
        public SignalizationState EndState { get; }
        public byte BlinkCount { get; }

        /// <summary>
        /// All three fields take part, so elements that differ only in blink count are unequal.
        /// </summary>
        public bool Equals(SignalizationElement other) =>
            !(other is null) && Type == other.Type && EndState == other.EndState && BlinkCount == other.BlinkCount;

        public override bool Equals(object obj) => Equals(obj as SignalizationElement);

        /// <summary>
        /// BlinkCount is shifted by 16, so one blink adds 65536 instead of landing on the EndState
        /// bit.
        /// </summary>
        public override int GetHashCode() => ((byte)Type * 397) ^ (byte)EndState ^ (BlinkCount << 16);
    }
}
