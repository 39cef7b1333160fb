using Cynerix.iM2.Localization;
using System;
using System.Text;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// The cold junction temperature block,
    /// </summary>
    [Serializable]
    public class ColdJunctionTemperatureBlock : TelegramBlockBaseFormat
    {
        /// <summary>
        /// Creates a new version of the ColdJunctionTemperatureBlock
        /// </summary>
        public ColdJunctionTemperatureBlock():this(null)
        {}
        /// <summary>
        /// Creates a ColdJunctionTemperatureBlock using the specified format.
        /// </summary>
        /// <param name="format">The Formatter to use for this block.</param>
        public ColdJunctionTemperatureBlock(FormatBase format) : base(format??new DoubleBinary()){}
        /// <summary>
        /// Converts the specified object to a <see cref="byte[]"/> using the specified value.
        /// </summary>
        /// <param name="data">The object that should be converted.</param>
        /// <returns></returns>
        public override byte[] GetBytes(Data.TelegramDataPlace data)
        {
            if (Format != null)
            {
                // NaN marks a missing temperature; it is passed to the formatter as null so the
                // formatter's own empty-value handling applies, instead of encoding NaN.
                if (double.IsNaN(data.ColdJunctionTemperature))
                {
                    return Format.GetBytes(null);
                }
                return Format.GetBytes(data.ColdJunctionTemperature);
            }
            // The parameterless and format constructors always install a DoubleBinary fallback, so
            // this is reached only when Format is set to null later.
            throw new NullReferenceException("No formatter specified");
        }
        /// <summary>
        /// Gets all supported formatters for this block.
        /// </summary>
        /// <returns></returns>
        public override Type[] GetAdvicedFormatters()
        {
            // Only numeric formatters are advised; integer formats will hold the temperature at
            // reduced precision.
            return new[] { typeof(DoubleText), typeof(DoubleBinary), typeof(FloatBinary), typeof(IntegerBinary), typeof(Int16Binary), typeof(Int8Binary) };
        }
        /// <summary>
        /// Gets the type of the telegram block.
        /// </summary>
        /// <value>
        /// The type of the telegram block.
        /// </value>
        public override Enums.TelegramBlockTypes TypeId { get { return Enums.TelegramBlockTypes.ColdJunctionTemperature; } }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText("CjTemperature");
        }
    }
}
