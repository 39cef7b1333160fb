using Cynerix.iM2.Localization;
using System;


namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// This teleram block defines the battery percentage of the qube instrument.
    /// </summary>
    [Serializable]
    public class QubeBatteryPercentageBlock : TelegramBlockBaseFormat
    {
        /// <summary>
        /// Creates a new version of the QubeBatteryPercentageBlock
        /// </summary>
        public QubeBatteryPercentageBlock() : this(null)
        { }
        /// <summary>
        /// Creates a BatteryPercentageBlock
        /// </summary>
        /// <param name="format">The Formatter to use for this block.</param>
        public QubeBatteryPercentageBlock(FormatBase format) : base(format ?? new IntegerBinary())
        {
            // The predefined text format writes the percentage as three zero-padded digits without
            // decimals, for example 7 becomes "007" and 100 becomes "100". Its parameters are
            // hidden so the layout cannot be edited.
            PredefinedFormats = new[]{new DoubleText{FixedLength = 3, PreChar = '0', NrDecimals = 0, ParamatersVisible = false}};
        }
        /// <summary>
        /// Converts the specified object to a <see cref="byte[]"/> using the specified value.
        /// </summary>
        /// <param name="data">The object that should be converted.</param>
        /// <returns></returns>
        public override byte[] GetBytes(Data.TelegramDataPlace data)
        {
            if (Format != null)
            {
                // A missing battery reading is handed to the formatter as null rather than as
                // zero, so an absent value is not reported as an empty battery.
                if (!data.QubeBatteryPercentage.HasValue)
                {
                    return Format.GetBytes(null);
                }
                return Format.GetBytes(data.QubeBatteryPercentage.Value);
            }
            // Construction always sets a format, so this throws only if Format is cleared
            // afterwards.
            throw new NullReferenceException("No formatter specified");
        }
        /// <summary>
        /// Gets all supported formatters for this block.
        /// </summary>
        /// <returns></returns>
        public override Type[] GetAdvicedFormatters()
        {
            return new[] {  typeof(DoubleText), typeof(IntegerBinary), typeof(Int16Binary), typeof(Int8Binary)};
        }
        /// <summary>
        /// Gets the type of the telegram block.
        /// </summary>
        /// <value>
        /// The type of the telegram block.
        /// </value>
        public override Enums.TelegramBlockTypes TypeId { get { return Enums.TelegramBlockTypes.QubeBatteryPercentage; } }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText("HB_Battery");
        }
    }
}
