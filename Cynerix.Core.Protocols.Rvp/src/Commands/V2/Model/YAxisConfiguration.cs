using System;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// A Y axis of the chart, showing the samples of one channel.
    /// </summary>
    public sealed class YAxisConfiguration : IEquatable<YAxisConfiguration>
    {
        /// <summary>
        /// Minimum and Maximum are stored as given; their order is not enforced here.
        /// </summary>
        public YAxisConfiguration(byte id, byte channelId, short minimum, short maximum, bool placeRightOfChart)
        {
            Id = id;
            ChannelId = channelId;
            Minimum = minimum;
            Maximum = maximum;
            PlaceRightOfChart = placeRightOfChart;
        }

        public byte Id { get; }
        public byte ChannelId { get; }
        public short Minimum { get; }
        public short Maximum { get; }
        public bool PlaceRightOfChart { get; }

        public bool Equals(YAxisConfiguration other) =>
            !(other is null) && Id == other.Id && ChannelId == other.ChannelId && Minimum == other.Minimum &&
            Maximum == other.Maximum && PlaceRightOfChart == other.PlaceRightOfChart;

        public override bool Equals(object obj) => Equals(obj as YAxisConfiguration);

        /// <summary>
        /// Id and ChannelId only; Id 2, ChannelId 5 gives 794 ^ 5 = 799.
        /// </summary>
        public override int GetHashCode() => (Id * 397) ^ ChannelId;
    }
}
