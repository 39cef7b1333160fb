/*
 * Telegram block tagged with the Evaluated block type. Its constructors chain down to the base
 * with a variable number and an optional format, and its display text is a localized value label.
 */
using System;
using System.Xml.Serialization;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Telegrams.Enums;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [Serializable]
    [HiddenBlock]
    public class EvaluatedBlock : AbstractVariableBlock
    {
        /// <summary>
        /// Defaults to variable 1 and no format, giving XML serialization a parameterless
        /// constructor.
        /// </summary>
        public EvaluatedBlock()
            : this(1)
        {
        }

        public EvaluatedBlock(int var)
            : this(var, null)
        {
        }

        public EvaluatedBlock(int var, FormatBase format)
            : base(var, format)
        {
        }

        /// <summary>
        /// Fixed for the class, so it is left out of the XML.
        /// </summary>
        [XmlIgnore]
        public override TelegramBlockTypes TypeId => TelegramBlockTypes.Evaluated;

        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText("EvaluatedValue");
        }
    }
}
