using System;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// A sample channel of a place; samples and warnings name it by its id.
    /// </summary>
    public sealed class ChannelConfiguration : IEquatable<ChannelConfiguration>
    {
        public ChannelConfiguration(byte id)
        {
            Id = id;
        }

        public byte Id { get; }

        public bool Equals(ChannelConfiguration other) => !(other is null) && Id == other.Id;

        public override bool Equals(object obj) => Equals(obj as ChannelConfiguration);

        public override int GetHashCode() => Id;
    }
}
