using System;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    public sealed class XAxisConfiguration : IEquatable<XAxisConfiguration>
    {
        /// <summary>
        /// Minimum and Maximum are stored as given; their order is not enforced here.
        /// </summary>
        public XAxisConfiguration(short minimum, short maximum, string name, string unit, XAxisLabelFormat labelFormat, AxisOverflowMode overflowMode)
        {
            Minimum = minimum;
            Maximum = maximum;
            Name = name;
            Unit = unit;
            LabelFormat = labelFormat;
            OverflowMode = overflowMode;
        }

        public short Minimum { get; }
        public short Maximum { get; }
        public string Name { get; }
        public string Unit { get; }
        public XAxisLabelFormat LabelFormat { get; }
        public AxisOverflowMode OverflowMode { get; }

        public bool Equals(XAxisConfiguration other) =>
            !(other is null) && Minimum == other.Minimum && Maximum == other.Maximum && Name == other.Name &&
            Unit == other.Unit && LabelFormat == other.LabelFormat && OverflowMode == other.OverflowMode;

        public override bool Equals(object obj) => Equals(obj as XAxisConfiguration);

        /// <summary>
        /// Only the bounds are hashed, so configs differing in name or modes collide. Minimum 1,
        /// Maximum 10 gives 397 ^ 10 = 391.
        /// </summary>
        public override int GetHashCode() => (Minimum * 397) ^ Maximum;
    }
}
