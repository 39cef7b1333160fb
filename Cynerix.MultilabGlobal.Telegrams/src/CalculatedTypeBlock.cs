using System;
using System.Xml.Serialization;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Telegrams.Enums;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [Serializable]
    [HiddenBlock]
    public class CalculatedTypeBlock : AbstractVariableTypeBlock
    {
        /// <summary>
        /// Defaults to var 1 with no format; each shorter constructor hands on to the full one.
        /// </summary>
        public CalculatedTypeBlock()
            : this(1)
        {
        }

        public CalculatedTypeBlock(int var)
            : this(var, null)
        {
        }

        public CalculatedTypeBlock(int var, FormatBase format)
            : base(var, format)
        {
        }

        [XmlIgnore]
        public override TelegramBlockTypes TypeId => TelegramBlockTypes.CalculatedType;

        /// <summary>
        /// The shown name is looked up by key on each call, so it follows the current language.
        /// </summary>
        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText("CalculatedUnit");
        }
    }
}
