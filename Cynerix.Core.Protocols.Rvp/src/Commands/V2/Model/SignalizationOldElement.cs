using System;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// A lamp state of the obsolete signalization command.
    /// </summary>
    public sealed class SignalizationOldElement : IEquatable<SignalizationOldElement>
    {
        public SignalizationOldElement(SignalizationType type, SignalizationState state)
        {
            Type = type;
            State = state;
        }

        public SignalizationType Type { get; }
        public SignalizationState State { get; }

        public bool Equals(SignalizationOldElement other) => !(other is null) && Type == other.Type && State == other.State;

        public override bool Equals(object obj) => Equals(obj as SignalizationOldElement);

        /// <summary>
        /// Type is scaled by 397 so swapped values differ: Type 1, State 0 gives 397; Type 0, State
        /// 1 gives 1.
        /// </summary>
        public override int GetHashCode() => ((byte)Type * 397) ^ (byte)State;
    }
}
