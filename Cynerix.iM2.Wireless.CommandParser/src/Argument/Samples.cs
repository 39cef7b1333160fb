/*
 * Decodes one high-frequency frame into a series of timestamped sub-samples plus one averaged
 * Sample. The constructor reads the header and the per-channel settings words once, then one
 * voltage block per sub-sample. It spreads the sub-sample timestamps over the span before the
 * frame timestamp, then calls Create10HzSample.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>
    /// Samples for 50Hz mode.
    /// </summary>
    public class Samples
    {
        /// <summary>
        /// Span, in timestamp units, that one frame's sub-samples cover. Dividing it by the
        /// sub-sample count gives their spacing, e.g. 100000 / 5 = 20000 and 100000 / 3 = 33333.
        /// </summary>
        private const int TimestampInterval10Hz = 100000; // 1/10s

        /// <summary>
        /// Gets or sets the sample.
        /// </summary>
        /// <value>
        /// The sample.
        /// </value>
        public Sample Sample { get; set; }
        
        /// <summary>
        /// Gets or sets the 50Hz samples.
        /// </summary>
        /// <value>
        /// The 50Hz samples.
        /// </value>
        public Sample[] SamplesHighFrequency { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Samples"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public Samples(byte[] data)
        {
            var bai = new ByteArrayIterator(data);

            // parse single samples
            var timestamp = BitConverter.ToInt32(bai.NextItem(4), 0);
            // The wire value is a signed 16-bit number in hundredths of a degree, so 2345 becomes
            // 23.45.
            var cjTemp = BitConverter.ToInt16(bai.NextItem(2), 0) / 100f;
            var numberOfChannels = bai.NextItem(1)[0];

            // Each channel's settings word is sent once per frame and is reused for every
            // sub-sample and for the averaged sample.
            var settings = new ushort[numberOfChannels];

            for (var i = 0; i < numberOfChannels; i++)
            {
                settings[i] = BitConverter.ToUInt16(bai.NextItem(2), 0);
            }

            // The voltage blocks follow: this many of them, each holding one 4-byte voltage per
            // channel in channel order.
            var numberOf50HzSamples = bai.NextItem(1)[0];

            // parse 50Hz measurements

            // startTimestamp = timestamp - 1/10s
            var startTimestamp = CalculateStartTimestamp(timestamp);

            var timestampInterval = TimestampInterval10Hz / numberOf50HzSamples;

            var samples = new List<Sample>();
            for (var j = 0; j < numberOf50HzSamples; j++)
            {
                int intervalTimestamp;

                // The last sub-sample is pinned to the frame timestamp so that integer-division
                // remainders leave no gap. With 3 sub-samples, start + 3 * 33333 would fall one
                // short of timestamp.
                if (j == numberOf50HzSamples - 1)
                {
                    intervalTimestamp = timestamp;
                }
                else
                {
                    // With timestamp 500000 and 5 sub-samples, this gives 420000, 440000, 460000
                    // and 480000, and the branch above gives 500000.
                    intervalTimestamp = startTimestamp + (j + 1) * timestampInterval;
                }

                var smpl = new Sample
                {
                    Timestamp = intervalTimestamp,
                    NumberOfChannels = numberOfChannels,
                    CjTemp = cjTemp,
                };

                var channels = new List<Sample.Channel>();
                for (var i = 0; i < numberOfChannels; i++)
                {   
                    var sampleChannel = new Sample.Channel
                    {
                        Settings = settings[i],
                        Voltage = BitConverter.ToInt32(bai.NextItem(4), 0)
                    };

                    channels.Add(sampleChannel);
                }

                smpl.Channels = channels.ToArray();
                samples.Add(smpl);
            }

            SamplesHighFrequency = samples.ToArray();
            // This call must come after SamplesHighFrequency is assigned, because the averages are
            // taken from it.
            Create10HzSample(timestamp, cjTemp, numberOfChannels, settings);
        }
        internal Samples()
        {
            
        }
        private void Create10HzSample(int timestamp, float cjTemp, byte numberOfChannels, ushort[] settings)
        {
            Sample = new Sample()
            {
                Timestamp = timestamp,
                CjTemp = cjTemp,
                NumberOfChannels = numberOfChannels
            };

            var channels = new List<Sample.Channel>();
            for (var i = 0; i < numberOfChannels; i++)
            {   
                // Voltage is this channel's mean across all sub-samples, rounded by Math.Round's
                // default to-even rule, so 10 and 11 average 10.5 and round to 10.
                var sampleChannel = new Sample.Channel
                {
                    Settings = settings[i],
                    Voltage = (int)Math.Round(SamplesHighFrequency.Select(s => s.Channels[i].Voltage).Average())
                };
                channels.Add(sampleChannel);
            }
            Sample.Channels = channels.ToArray();
        }

        private int CalculateStartTimestamp(int timestamp)
        {
            var startTimestamp = timestamp - TimestampInterval10Hz;
            if (startTimestamp >= 0)
            {
                return startTimestamp;
            }
            // A timestamp below the span wraps to the top of the int range: 30000 - 100000 =
            // -70000, so the start becomes int.MaxValue - 70000.
            startTimestamp = int.MaxValue - Math.Abs(timestamp - TimestampInterval10Hz);
            return startTimestamp;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            var highFrequencyTimestamps = default(string);
            if (SamplesHighFrequency != null && SamplesHighFrequency.Any())
            {
                var text = string.Join("|", SamplesHighFrequency.Select(s => s.Timestamp));
                highFrequencyTimestamps = string.Format("{0}({1})", SamplesHighFrequency.Length, text);
            }

            // The null-conditional access and the "0" fallback cover instances built by the
            // internal constructor, where both properties stay null.
            return string.Format("SamplesCommand[Timestamp:{0}|CjTemp:{1}|50HzSamples:{2}]", Sample?.Timestamp, Sample?.CjTemp, highFrequencyTimestamps ?? "0");
        }
    }
}
