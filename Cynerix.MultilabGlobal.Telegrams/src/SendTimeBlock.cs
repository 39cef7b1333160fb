/*
 * Emits the moment a telegram is built as a time block; formatting comes from AbstractTimeBlock,
 * and the data record is not read at all.
 */
using System;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Enums;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [System.Serializable]
    public class SendTimeBlock : AbstractTimeBlock
    {
        public SendTimeBlock()
        {
        }

        public SendTimeBlock(string formatString)
            : base(formatString)
        {
        }

        public SendTimeBlock(FormatBase format)
            : base(format)
        {
        }
        public override byte[] GetBytes(TelegramDataPlace data)
        {
            // DateTime.Now is the local time when GetBytes runs, so building the same telegram
            // twice gives different bytes.
            return GetBytes(System.DateTime.Now);
        }

        [System.Xml.Serialization.XmlIgnore]
        public override TelegramBlockTypes TypeId
        {
            get
            {
                return TelegramBlockTypes.SendTime;
            }
        }

        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText( "SendTime");
        }
    }
}
