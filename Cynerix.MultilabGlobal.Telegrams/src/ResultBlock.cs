/*
 * Telegram block for a result value; variable selection and formatting are inherited from
 * AbstractVariableBlock, and this class supplies constructors and the block type. The
 * parameterless constructor selects variable 1 with no formatter.
 */
using Cynerix.MultilabGlobal.Telegrams.Enums;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [System.Serializable]
    public class ResultBlock : AbstractVariableBlock
    {
        public ResultBlock()
            : this(1)
        {
        }

        /// <summary>
        /// Wraps the single variable in a one-element array so every constructor reaches the
        /// array-based base constructor.
        /// </summary>
        public ResultBlock(int var)
            : this(new[] { var}, null)
        {
        }

        public ResultBlock(int[] @var, FormatBase format = null)
            : base(@var, format)
        {
        }

        public ResultBlock(int @var, FormatBase format = null)
            : base(new[] { var}, format)
        {
        }

        [System.Xml.Serialization.XmlIgnore]
        public override TelegramBlockTypes TypeId
        {
            get
            {
                return TelegramBlockTypes.Result;
            }
        }

        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText( "Result");
        }
    }
}
