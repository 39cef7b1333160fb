using System;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// A place of the asset as the viewer knows it: its id and shown name.
    /// </summary>
    public sealed class PlaceConfiguration : IEquatable<PlaceConfiguration>
    {
        public PlaceConfiguration(byte id, string name)
        {
            Id = id;
            Name = name;
        }

        public byte Id { get; }

        public string Name { get; }

        public bool Equals(PlaceConfiguration other) => !(other is null) && Id == other.Id && Name == other.Name;

        public override bool Equals(object obj) => Equals(obj as PlaceConfiguration);

        public override int GetHashCode() => Id;
    }
}
