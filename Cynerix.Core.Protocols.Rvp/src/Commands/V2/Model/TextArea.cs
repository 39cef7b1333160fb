using System;
using System.Collections;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// A display area of the viewer that shows text items.
    /// </summary>
    public sealed class TextArea : IEquatable<TextArea>
    {
        /// <summary>
        /// Stores the given array as is, without copying.
        /// </summary>
        public TextArea(byte id, TextItem[] elements)
        {
            Id = id;
            Elements = elements;
        }

        public byte Id { get; }

        public TextItem[] Elements { get; }

        /// <summary>
        /// TextItem arrays are compared element by element; both null counts as equal.
        /// </summary>
        public bool Equals(TextArea other) =>
            !(other is null) && Id == other.Id && StructuralComparisons.StructuralEqualityComparer.Equals(Elements, other.Elements);

        public override bool Equals(object obj) => Equals(obj as TextArea);

        /// <summary>
        /// Id alone is hashed, matching Equals because equal areas share their Id.
        /// </summary>
        public override int GetHashCode() => Id;

        public static bool operator ==(TextArea left, TextArea right) => Equals(left, right);

        public static bool operator !=(TextArea left, TextArea right) => !Equals(left, right);
    }
}
