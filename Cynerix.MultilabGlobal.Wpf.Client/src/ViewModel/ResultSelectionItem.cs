/*
 * Identifies one selectable result by description, place, channel, result name and block type,
 * with value equality, so two separately built items for the same result compare equal and hash
 * alike.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Enums;
using System;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ResultSelectionItem : IEquatable<ResultSelectionItem>
    {
        public string Description { get; set; }
        public int PlaceId { get; set; }
        public int ChannelNumber { get; set; }
        public string ResultName { get; set; }
        public BlockTypes BlockType { get; set; }

        /// <summary>
        /// Text fields compare ignoring case under the invariant culture, so "Temp" and "TEMP"
        /// match, while the numeric fields and the block type must match exactly.
        /// </summary>
        public bool Equals(ResultSelectionItem other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return string.Equals(Description, other.Description, StringComparison.InvariantCultureIgnoreCase)
                && PlaceId == other.PlaceId
                && ChannelNumber == other.ChannelNumber
                && string.Equals(ResultName, other.ResultName, StringComparison.InvariantCultureIgnoreCase)
                && BlockType == other.BlockType;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Exact type check: an instance of a derived class never equals a base instance here,
            // even with identical fields.
            if (obj.GetType() != this.GetType())
                return false;
            return Equals((ResultSelectionItem)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the strings with the same case-insensitive comparer that Equals uses, so
                // equal items get equal codes; a null string contributes 0, and unchecked lets the
                // multiply-by-397 chain wrap around instead of throwing.
                var hashCode = (Description != null ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(Description) : 0);
                hashCode = (hashCode*397) ^ PlaceId;
                hashCode = (hashCode*397) ^ ChannelNumber;
                hashCode = (hashCode*397) ^ (ResultName != null ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(ResultName) : 0);
                hashCode = (hashCode*397) ^ (int)BlockType;
                return hashCode;
            }
        }
    }
}
