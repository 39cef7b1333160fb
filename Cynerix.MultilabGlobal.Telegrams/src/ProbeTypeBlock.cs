/*
 * Emits the probe type as one raw byte taken from the record's status bytes, with no formatter
 * involved.
 */
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Enums;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [System.Serializable]
    public class ProbeTypeBlock : TelegramBlockBase
    {
        public ProbeTypeBlock()
        {
        }

        public override byte[] GetBytes(TelegramDataPlace data)
        {
            // Reads index 2 of StatusBytes, so the array must hold at least three entries or this
            // throws. The result is always a one-byte array.
            return new[] { data.StatusBytes[2]};
        }

        [System.Xml.Serialization.XmlIgnore]
        public override TelegramBlockTypes TypeId
        {
            get
            {
                return TelegramBlockTypes.ProbeType;
            }
        }

        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText( "Probetype");
        }
    }
}
