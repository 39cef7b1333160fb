using System;
using Cynerix.iM2.Localization;


namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// This is the block which holds the information whether the bath level warning has been triggerd for some position
    /// </summary>
    [Serializable]
    public class BathLevelEmfInfoBlock : TelegramBlockBase
    {
        /// <summary>
        /// Supplies the IntegerBinary default for a missing format; GetBytes ignores any format and
        /// always writes the raw byte.
        /// </summary>
        static FormatBase EnsureFormatSet(FormatBase format)
        {
            return format ?? new IntegerBinary();
        }
        /// <summary>
        /// Converts the specified object to a <see cref="byte[]"/> using the specified value.
        /// </summary>
        /// <param name="data">The object that should be converted.</param>
        /// <returns></returns>
        public override byte[] GetBytes(Data.TelegramDataPlace data)
        {
            // Always exactly one byte, taken unchanged from the data place, whatever format is
            // configured.
            return new byte[]{data.BathLevelEmfInfo};
        }
        /// <summary>
        /// Gets all supported formatters for this block.
        /// </summary>
        /// <returns></returns>
        public override Type[] GetAdvicedFormatters()
        {
            // Null means this block offers no formatter choice, because its output is fixed.
            return null;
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
            get { return Enums.TelegramBlockTypes.BathLevelEmfInfo; }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText("BathLevelEmfInfo");
        }
    }
}
