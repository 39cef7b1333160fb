/*
 * Formats one of two resistance channels from a telegram data record, dividing the stored value by
 * 1000 before handing it to the formatter. Channel selects index 0 or 1 of the record's Resistance
 * list; a null list or a missing entry produces the formatter's output for null instead of an
 * exception. Format defaults to DoubleText when none is passed, and changes to Channel raise
 * property-change notifications through the base class.
 */
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Enums;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Telegrams
{

    [System.Serializable]
    public class ResistanceBlock : TelegramBlockBaseFormat
    {
        /// <summary>
        /// Channel0 and Channel1 map to list index 0 and 1 here; the sample blocks reuse this enum
        /// and cast it to int as the key into data.Samples.
        /// </summary>
        public enum Channels
        {
            Channel0,
            Channel1
        };

        private Channels _channel;

        public ResistanceBlock()
            : this(Channels.Channel0)
        {
        }

        public ResistanceBlock(Channels channel)
            : this(channel, null)
        {
        }

        public ResistanceBlock(Channels channel, FormatBase format = null)
            : base(format)
        {
            // The base stored null first; assigning through Format replaces it with DoubleText and
            // raises a "Format" notification during construction.
            if (format == null)
            {
                Format = new DoubleText();
            }
            // Set through the property; for Channel0 no notification fires, since the field
            // already holds that default value.
            Channel = channel;
        }

        private static FormatBase EnsureFormatSet(FormatBase format)
        {
            return format ?? new DoubleText();
        }

        public Channels Channel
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

        public override byte[] GetBytes(TelegramDataPlace data)
        {
            if (Format != null)
            {
                if (data.Resistance != null)
                {
                    if (Channel.Equals(Channels.Channel0) && data.Resistance.Count > 0)
                        return Format.GetBytes(data.Resistance[0].Value / 1000.0);
                    if (Channel.Equals(Channels.Channel1) && data.Resistance.Count > 1)
                        return Format.GetBytes(data.Resistance[1].Value / 1000.0);
                }

                // Reached when Resistance is null or the chosen channel has no entry, e.g.
                // Channel1 with a one-element list; the formatter decides what null looks like.
                return Format.GetBytes(null);
            }

            throw new System.NullReferenceException("No formatter specified");
        }

    

        public override System.Type[] GetAdvicedFormatters()
        {
            // DoubleText, the constructor default, is listed first among the offered formatter
            // types.
            return new[]
                {
                    typeof (DoubleText),
                    typeof (DoubleBinary),
                    typeof (FloatBinary),
                    typeof (Int8Binary),
                    typeof (Int16Binary),
                    typeof (IntegerBinary)
                };
        }

        [System.Xml.Serialization.XmlIgnore]
        public override TelegramBlockTypes TypeId
        {
            get
            {
                return TelegramBlockTypes.Resistance;
            }
        }

       
        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText( "Resistance");
        }
    }
}
