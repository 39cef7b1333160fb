/*
 * Telegram block for status data: it takes its bytes from the status bytes of the given data
 * place, offers no advised formatters, and reports the Status block type with a translated display
 * name.
 */
using System;
using System.Xml.Serialization;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Enums;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [Serializable]
    public class StatusBlock : TelegramBlockBase
    {
        public StatusBlock()
        {
        }
        public override byte[] GetBytes(TelegramDataPlace data)
        {
            return data.StatusBytes;
        }
        public override Type[] GetAdvicedFormatters()
        {
            // Returning null rather than the base one-empty-entry array still makes
            // IsAdvicedFormatter return false for every type, because the base check skips a null
            // list.
            return null;
        }
        [XmlIgnore]
        public override TelegramBlockTypes TypeId
        {
            get
            {
                return TelegramBlockTypes.Status;
            }
        }
        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText("Status");
        }
    }
}
