using System;
using System.Xml.Serialization;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Telegrams.Enums;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [Serializable]
    public class ResultTypeBlock : AbstractVariableTypeBlock
    {
        public ResultTypeBlock()
            : this(1)
        {
        }

        public ResultTypeBlock(int var)
            : this(var, null)
        {
        }

        public ResultTypeBlock(int var, FormatBase format)
            : base(var, format)
        {
        }

        [XmlIgnore]
        public override TelegramBlockTypes TypeId => TelegramBlockTypes.ResultType;

        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText("ResultUnit");
        }
    }
}
