using System;
using Cynerix.iM2.Instrument.Common;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Framework
{
    /// <summary>
    /// This is the same as Sample in wireless with an additional "ChannelId" property
    /// </summary>
    public sealed class SensorlabSample : Sample
    {
        public SensorlabSample()
        {
        }
        /// <summary>
        /// Double NaN is mapped explicitly to float NaN for both the index and the value. Finite
        /// doubles are narrowed to float and may lose precision. Value.Value assumes the sample's
        /// Value is set.
        /// </summary>
        public SensorlabSample(Service.General.DataEntities.ChannelSample channelSample)
        {
            ChannelId = channelSample.ChannelNumber;
            if (Double.IsNaN(channelSample.SampleIndex))
            {
                SampleIndex = Single.NaN;
            }
            else
            {
                SampleIndex = Convert.ToSingle(channelSample.SampleIndex);
            }
            if (Double.IsNaN(channelSample.Value.Value))
            {
                Value = Single.NaN;
            }
            else
            {
                Value = Convert.ToSingle(channelSample.Value.Value);
            }
        }

        /// <summary>
        /// Value of the sample
        /// </summary>
        public float Value { get; set; }

        /// <summary>
        /// Unique Identifier (Ordinal number) of the sample
        /// </summary>
        public float SampleIndex { get; set; }

        /// <summary>
        /// Channel where the sample was measured
        /// </summary>
        public int ChannelId { get; set; }
    }
}
