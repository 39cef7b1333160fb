using Cynerix.iM2.Localization;
using System;
using System.Text;


namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// This block holds the placeid.
    /// </summary>
    [Serializable]
    public class PlaceIDBlock : TelegramBlockBaseFormat
    {
        /// <summary>
        /// Creates a new version of the PlaceIDBlock
        /// </summary>
        public PlaceIDBlock():this(null)
        {}
        /// <summary>
        /// Creates a PlaceIdBlock using the specified format.
        /// </summary>
        /// <param name="format">The format.</param>
        public PlaceIDBlock(FormatBase format):base(EnsureFormatSet(format))
        {
            // The predefined format writes the place id as two zero-padded digits without
            // decimals, for example 5 becomes "05". Its parameters are hidden from configuration.
            PredefinedFormats = new[] { new DoubleText { FixedLength = 2, PreChar = '0', NrDecimals = 0, ParamatersVisible = false } };
        }

        static FormatBase EnsureFormatSet(FormatBase format)
        {
            return format ?? new IntegerBinary();
        }

        /// <summary>
        /// Converts the specified object to a <see cref="byte[]" /> using the specified value.
        /// </summary>
        /// <param name="data">The object that should be converted.</param>
        /// <returns></returns>
        public override byte[] GetBytes(Data.TelegramDataPlace data)
        {
            if (Format != null)
            {
                // A place without an id is passed to the formatter as null rather than as zero.
                if (!data.PlaceID.HasValue)
                {
                    return Format.GetBytes(null);
                }
                return Format.GetBytes(data.PlaceID.Value);
            }
            throw new NullReferenceException("No formatter specified");
        }
        /// <summary>
        /// Gets all supported formatters for this block.
        /// </summary>
        /// <returns></returns>
        public override Type[] GetAdvicedFormatters()
        {
            return new[] { typeof(DoubleText), typeof(IntegerBinary), typeof(Int16Binary), typeof(Int8Binary) };
        }

        /// <summary>
        /// Gets the type of the telegram block.
        /// </summary>
        /// <value>
        /// The type of the telegram block.
        /// </value>
        [System.Xml.Serialization.XmlIgnore]
        public override Enums.TelegramBlockTypes TypeId
        {
            get { return Enums.TelegramBlockTypes.PlaceId; }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText("Placeid");
        }
    }
}
