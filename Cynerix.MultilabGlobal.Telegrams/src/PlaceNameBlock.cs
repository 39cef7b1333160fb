/*
 * Writes the place name of a telegram data record as one telegram block, using the formatter given
 * at construction or, when none is given, a default ASCII formatter. The parameterless constructor
 * goes through the same path, so both constructors end with a non-null formatter.
 */
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Enums;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [System.Serializable]
    public class PlaceNameBlock : TelegramBlockBase
    {
        private FormatBase _format;

        public PlaceNameBlock()
            : this(null)
        {
        }

        public PlaceNameBlock(FormatBase format)
        {
            _format = EnsureFormatSet(format);
        }

        private static FormatBase EnsureFormatSet(FormatBase format)
        {
            // Unlike the heat-number block, this default ASCII formatter is created without
            // FixedLength or Truncate settings.
            return format ?? new Ascii();
        }

        public override byte[] GetBytes(TelegramDataPlace data)
        {
            if (_format != null)
            {
                return _format.GetBytes(data.PlaceName);
            }
            throw new System.NullReferenceException("No formatter specified");
        }

        public override System.Type[] GetAdvicedFormatters()
        {
            // Null here means no suggested formatter types are offered for this block.
            return null;
        }

        [System.Xml.Serialization.XmlIgnore]
        public override TelegramBlockTypes TypeId
        {
            get
            {
                return TelegramBlockTypes.PlaceName;
            }
        }

        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText( "Placename");
        }
    }
}
