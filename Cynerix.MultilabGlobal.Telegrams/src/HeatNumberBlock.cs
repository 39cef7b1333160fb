/*
 * Turns the heat number of a telegram data record into bytes for one telegram block, through a
 * formatter fixed at construction. When no formatter is passed, an eight-character fixed-length
 * ASCII formatter with Truncate off is created, and the parameterless constructor takes the same
 * path.
 */
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Enums;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [System.Serializable]
    public class HeatNumberBlock : TelegramBlockBase
    {
        private FormatBase _format;

        public HeatNumberBlock()
            : this(null)
        {
        }

        public HeatNumberBlock(FormatBase format)
        {
            _format = EnsureFormatSet(format);
        }

        private static FormatBase EnsureFormatSet(FormatBase format)
        {
            // A supplied formatter is kept as is; only a null argument gets the fixed-length ASCII
            // default.
            return format ?? new Ascii { FixedLength = 8, Truncate = false };
        }

        public override byte[] GetBytes(TelegramDataPlace data)
        {
            if (_format != null)
            {
                return _format.GetBytes(data.HeatNumber);
            }
            throw new System.NullReferenceException("No formatter specified");
        }

        public override System.Type[] GetAdvicedFormatters()
        {
            // Returning null means this block offers no list of suggested formatter types.
            return null;
        }

        [System.Xml.Serialization.XmlIgnore]
        public override TelegramBlockTypes TypeId
        {
            get
            {
                return TelegramBlockTypes.HeatNumber;
            }
        }

        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText( "Heatnumber");
        }
    }
}
