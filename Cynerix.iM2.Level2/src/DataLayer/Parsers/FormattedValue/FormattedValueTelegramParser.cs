/*
 * Builds the bytes of a value telegram from the newest sample in the data. TelegramChunkFactory
 * cuts the telegram's Value pattern into chunks bound to that sample, and the chunks' bytes are
 * joined in pattern order. FormatProvider defaults to the culture of the thread that built the
 * parser and is handed on to the chunks that parse numbers.
 */
namespace Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue
{
    #region Using
    using Cynerix.iM2.Instrument.Common;
    using Cynerix.iM2.Level2.Entities;
    using System;
    using System.Linq;
    using System.Threading;
    #endregion

    public class FormattedValueTelegramParser : ITelegramParser
    {
        public FormattedValueTelegramParser()
        {
            this.FormatProvider = Thread.CurrentThread.CurrentCulture;
        }

        public FormattedValueTelegramParser(Type sampleType) : this()
        {
            this.SetProperties(sampleType);
        }

        public byte[] Parse(Telegram telegram, Data data)
        {
            // Returns null, not an empty array, for a non-value telegram or when the last sample
            // is null or there are no samples.
            if (telegram is ValueTelegram == false || data.Samples.LastOrDefault() == null)
            {
                return null;
            }

            var sample = data.Samples.LastOrDefault();
            var sampleType = sample.GetType();
            var pattern = ((ValueTelegram)telegram).Value;

            // Properties is filled on the first call only, from the first sample seen, unless the
            // Type constructor already set it.
            if (this.Properties == null)
            {
                this.SetProperties(sampleType);
            }

            var factory = new TelegramChunkFactory();
            return factory.CreateChunks(pattern, sample, FormatProvider)
                .SelectMany(x => x.GetBytes())
                .ToArray();
        }

        private void SetProperties(object value)
        {
            // Accepts either a Type or an instance, whose runtime type is then used; only public
            // instance properties that can be both read and written are listed.
            var type = value is Type ? value as Type : value.GetType();
            var dataProperties = type.GetProperties(System.Reflection.BindingFlags.FlattenHierarchy |
                              System.Reflection.BindingFlags.Instance |
                              System.Reflection.BindingFlags.Public)
                              .Where(p => p.CanRead && p.CanWrite)
                              .Select(p => p.Name)
                              .ToList();

            this.Properties = new System.Collections.ObjectModel.ReadOnlyCollection<string>(dataProperties);
        }

        public IFormatProvider FormatProvider { get; set; }

        public System.Collections.ObjectModel.ReadOnlyCollection<string> Properties { get; set; }

    }
}
