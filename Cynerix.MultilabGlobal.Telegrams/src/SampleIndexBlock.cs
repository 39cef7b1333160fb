/*
 * Emits the SampleIndex of the newest sample on one channel of a telegram data record, that is,
 * the highest index present. Samples is looked up with the Channel enum cast to int; a null
 * dictionary, a missing channel key or an empty list all fall back to the formatter's output for
 * null. Format defaults to DoubleText, and Channel raises property-change notifications.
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
    public class SampleIndexBlock : TelegramBlockBaseFormat
    {
        private ResistanceBlock.Channels _channel;
        public SampleIndexBlock()
            : this(ResistanceBlock.Channels.Channel0)
        {

        }

        public SampleIndexBlock(ResistanceBlock.Channels channel)
            : this(channel, null)
        {

        }

        public SampleIndexBlock(ResistanceBlock.Channels channel, FormatBase format = null)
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


            // Keeps the samples whose index equals the list maximum and takes the first. Example:
            // indices 3, 7, 5 select the sample with index 7.
            var sample = samples.Select(s => new { s, i = s.SampleIndex }).Where(c =>
            {
                return c.i == samples.Max(e => e.SampleIndex);
            }).Select(c => c.s).FirstOrDefault();
            // Falls back to the same filler bytes as the empty cases.
            if (sample == null)
            {
                return GetUnusedBytes();
            }

            // Writes the index itself rather than the sample value; with indices 3, 7, 5 the
            // formatter receives 7.
            return Format.GetBytes(sample.SampleIndex);
        }

        [System.Xml.Serialization.XmlIgnore]
        public override TelegramBlockTypes TypeId
        {
            get
            {
                return TelegramBlockTypes.SampleIndex;
            }
        }

        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText("SampleIndexBlock");
        }

        public override System.Type[] GetAdvicedFormatters()
        {
            // Same offered formatter list as the single-sample block, with DoubleBinary first
            // though DoubleText is the default.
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
