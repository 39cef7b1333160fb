using System;
using System.Collections;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// A display area of the viewer that shows results, one item per result name and unit.
    /// </summary>
    public sealed class ResultArea : IEquatable<ResultArea>
    {
        /// <summary>
        /// Keeps the caller's array as is; later edits to it change this area's equality.
        /// </summary>
        public ResultArea(byte id, AreaItem[] elements)
        {
            Id = id;
            Elements = elements;
        }

        public byte Id { get; }

        public AreaItem[] Elements { get; }

        /// <summary>
        /// Compares Elements item by item through AreaItem.Equals; two null arrays count as equal.
        /// </summary>
        public bool Equals(ResultArea other) =>
            !(other is null) && Id == other.Id && StructuralComparisons.StructuralEqualityComparer.Equals(Elements, other.Elements);

        public override bool Equals(object obj) => Equals(obj as ResultArea);

        /// <summary>
        /// Hashes Id alone, which agrees with Equals because equal areas share their Id.
        /// </summary>
        public override int GetHashCode() => Id;

        public static bool operator ==(ResultArea left, ResultArea right) => Equals(left, right);

        public static bool operator !=(ResultArea left, ResultArea right) => !Equals(left, right);

        public sealed class AreaItem : IEquatable<AreaItem>
        {
            public AreaItem(string name, string unit)
            {
                Name = name;
                Unit = unit;
            }

            public string Name { get; }

            public string Unit { get; }

            public bool Equals(AreaItem other) => !(other is null) && Name == other.Name && Unit == other.Unit;

            public override bool Equals(object obj) => Equals(obj as AreaItem);

            /// <summary>
            /// Name alone is hashed; equal items have equal names, so this agrees with Equals.
            /// </summary>
            public override int GetHashCode() => Name?.GetHashCode() ?? 0;
        }
    }
}
