/*
 * Emits the value of the newest sample on one channel of a telegram data record. Samples is looked
 * up with the Channel enum cast to int; a null dictionary, a missing channel key or an empty list
 * all fall back to the formatter's output for null. Newest means the entry with the highest
 * SampleIndex, and when several share it the first in list order wins. Format defaults to
 * DoubleText, and Channel raises property-change notifications.
 */
using System.Runtime.Serialization;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Enums;
using Cynerix.iM2.Localization;
using System.Linq;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [System.Serializable]
    [KnownType(typeof(ResistanceBlock.Channels))]
    public class SampleBlock : TelegramBlockBaseFormat
    {
        private ResistanceBlock.Channels _channel;
        public SampleBlock()
            : this(ResistanceBlock.Channels.Channel0)
        {

        }

        public SampleBlock(ResistanceBlock.Channels channel)
            : this(channel, null)
        {

        }

        public SampleBlock(ResistanceBlock.Channels channel, FormatBase format = null)
            : base(format)
        {
            if (format == null)
            {
                // Replaces the null stored by the base so GetBytes has a DoubleText formatter;
                // this assignment raises a "Format" notification.
                Format = new DoubleText();
            }
            Channel = channel;
        }

        /// <summary>
        /// Filler bytes for the no-sample cases, produced by formatting null with the current
        /// formatter.
        /// </summary>
        private byte[] GetUnusedBytes()
        {
            return Format.GetBytes(null);

        }
        public override byte[] GetBytes(TelegramDataPlace data)
        {
            if (Format == null)
            {
                throw new System.ArgumentNullException("Format");
            }


            // Channel0 reads key 0 and Channel1 reads key 1 of the Samples dictionary.
            if (data.Samples == null || !data.Samples.ContainsKey((int)_channel))
            {
                return GetUnusedBytes();
            }

            var samples = data.Samples[(int)_channel];
            if (samples.Count == 0) { return GetUnusedBytes(); }


            // Pairs each sample with its index, keeps those whose index equals the list maximum
            // and takes the first. Example: indices 3, 7, 5 give maximum 7, so the sample with
            // index 7 is chosen.
            var sample = samples.Select(s => new { s, i = s.SampleIndex }).Where(c =>
                        {
                            return c.i == samples.Max(e => e.SampleIndex);
                        }).Select(c => c.s).FirstOrDefault();
            // Falls back to the same filler bytes as the empty cases.
            if (sample == null)
            {
                return GetUnusedBytes();
            }

            // Only the sample's value is written; its SampleIndex is not part of the output.
            return Format.GetBytes(sample.Value.Value);
        }

        [System.Xml.Serialization.XmlIgnore]
        public override TelegramBlockTypes TypeId
        {
            get
            {
                return TelegramBlockTypes.Sample;
            }
        }

        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText("SampleBlock");
        }

        public override System.Type[] GetAdvicedFormatters()
        {
            // DoubleBinary is listed first here, although the constructor default is DoubleText.
            return new[]
                {
                    typeof (DoubleBinary),
                    typeof (DoubleText),
                    typeof (FloatBinary),
                    typeof (Int8Binary),
                    typeof (Int16Binary),
                    typeof (IntegerBinary)
                };
        }

        /// <summary>
        /// Decides which key of data.Samples GetBytes reads; the setter notifies only on an actual
        /// change.
        /// </summary>
        public ResistanceBlock.Channels Channel
        {
            get { return _channel; }
            set
            {
                if (_channel != value)
                {
                    _channel = value;
                    OnPropertyChanged("Channel");
                }
            }
        }
    }
}
