using System;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// Holds a byte with error information for the dispatch items.
    /// </summary>
    [Serializable]
    public class ErrorBlock : TelegramBlockBase
    {
        /// <summary>
        /// Converts the specified object to a <see cref="byte[]" /> using the specified value.
        /// </summary>
        /// <param name="data">The object that should be converted.</param>
        /// <returns></returns>
        public override byte[] GetBytes(Data.TelegramDataPlace data)
        {
            // Always one raw byte from the data place; no formatter is involved.
            return new[] { data.ErrorByte };
        }
        /// <summary>
        /// Gets all supported formatters for this block.
        /// </summary>
        /// <returns></returns>
        public override Type[] GetAdvicedFormatters()
        {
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
            get { return Enums.TelegramBlockTypes.ErrorBlock; }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText("ErrorByte");
        }
    }
}
