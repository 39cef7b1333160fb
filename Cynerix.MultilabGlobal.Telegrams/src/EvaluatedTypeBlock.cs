/*
 * Telegram block tagged with the EvaluatedType block type, built on the variable-type base. Its
 * constructors pass a variable number and an optional format down to that base, and its display
 * text is a localized unit label.
 */
using System;
using System.Xml.Serialization;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Telegrams.Enums;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [Serializable]
    [HiddenBlock]
    public class EvaluatedTypeBlock : AbstractVariableTypeBlock
    {
        /// <summary>
        /// Defaults to variable 1 and no format, giving XML serialization a parameterless
        /// constructor.
        /// </summary>
        public EvaluatedTypeBlock()
            : this(1)
        {
        }

        public EvaluatedTypeBlock(int var)
            : this(var, null)
        {
        }

        public EvaluatedTypeBlock(int var, FormatBase format)
            : base(var, format)
        {
        }

        /// <summary>
        /// Fixed for the class, so it is left out of the XML.
        /// </summary>
        [XmlIgnore]
        public override TelegramBlockTypes TypeId => TelegramBlockTypes.EvaluatedType;

        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText("EvaluatedUnit");
        }
    }
}
