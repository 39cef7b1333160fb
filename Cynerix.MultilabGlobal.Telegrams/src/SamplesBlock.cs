/*
 * Writes up to NrOfSamples values of one channel as a single byte sequence, each value formatted
 * separately and the results joined by Seperator. Only samples with a non-negative SampleIndex are
 * used, in list order; when fewer exist, the remaining slots are filled with the formatter's
 * output for null, so the output always holds NrOfSamples items. A null Samples dictionary or
 * missing channel key yields one formatted null instead. Format defaults to DoubleText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Enums;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [Serializable]
    [KnownType(typeof(ResistanceBlock.Channels))]
    public class SamplesBlock : TelegramBlockBaseFormat
    {
        private ResistanceBlock.Channels _channel;

        /// <summary>
        /// The enum is cast to int to pick the key of data.Samples; notifies only on an actual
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

        /// <summary>
        /// Default separator; it is converted to bytes with ByteConverter and inserted between
        /// formatted items.
        /// </summary>
        private string _seperator = ";";
        public string Seperator
        {
            get { return _seperator; }
            set
            {
                // Unlike Channel, this setter raises the notification even when the value is
                // unchanged.
                _seperator = value;
                OnPropertyChanged("Seperator");

            }
        }
        /// <summary>
        /// Default of 20 slots; it fixes the size of the slot array, and a negative value makes the
        /// array creation throw OverflowException.
        /// </summary>
        private int _nrOfSamples = 20;
        public int NrOfSamples
        {
            get { return _nrOfSamples; }
            set
            {
                _nrOfSamples = value;
                OnPropertyChanged("NrOfSamples");
            }
        }
        public SamplesBlock():this(ResistanceBlock.Channels.Channel0)
        {
            
        }

        public SamplesBlock(ResistanceBlock.Channels channel)
            : this(channel, null)
        {

        }

        public SamplesBlock(ResistanceBlock.Channels channel, FormatBase format = null):base(format)
        {
            if (format == null)
            {
                Format = new DoubleText();
            }
            Channel = channel;
        }

        public override byte[] GetBytes(TelegramDataPlace data)
        {
            if (Format != null)
            {
                if (data.Samples != null && data.Samples.ContainsKey((int)_channel))
                {
                    // Slots the copy does not fill stay null and are later written as padding.
                    var samples = new ChannelSample[NrOfSamples];
                    // Copies the smaller of the valid-sample count and NrOfSamples, taken from the
                    // start of the filtered list. Example: NrOfSamples 20 with 25 valid samples
                    // copies the first 20; with 5 valid samples slots 0 to 4 are filled and 5 to
                    // 19 stay null.
                    data.Samples[(int)_channel].Where(s => s.SampleIndex >= 0).ToList().
                        CopyTo(0, samples, 0, data.Samples[(int)_channel].Count(s => s.SampleIndex >= 0) >= NrOfSamples ? NrOfSamples : data.Samples[(int)_channel].Count(s => s.SampleIndex >= 0));
                    var lst = new List<byte>();
                    var i = 0;
                    foreach (var s in samples)
                    {
                        if (s != null)
                        {
                            lst.AddRange(Format.GetBytes(s.Value.Value));
                        }
                        else
                        {
                            // Padding slot: the formatter's output for null keeps the item count
                            // fixed.
                            lst.AddRange(Format.GetBytes(null));
                        }
                        // samples.Count() equals NrOfSamples, so the separator goes between items
                        // but not after the last; three slots a, b, c give a;b;c.
                        if (i < samples.Count() - 1)
                        {
                            lst.AddRange(ByteConverter.Convert(Seperator));
                        };
                        i++;
                    }

                    return lst.ToArray();
                }

                // Without the channel, one null-formatted value is written, not NrOfSamples of
                // them.
                return Format.GetBytes(null);
            }

            throw new System.NullReferenceException("No formatter specified");
        }

        [System.Xml.Serialization.XmlIgnore]
        public override TelegramBlockTypes TypeId
        {
            get
            {
                return TelegramBlockTypes.Samples;
            }
        }

        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText( "SamplesBlock");
        }

        public override Type[] GetAdvicedFormatters()
        {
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
    }
}
