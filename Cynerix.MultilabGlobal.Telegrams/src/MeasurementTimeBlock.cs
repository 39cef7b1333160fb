/*
 * Emits the measurement timestamp of a telegram data record as a time block. Formatting and the
 * choice of formatter come from AbstractTimeBlock; this class picks which time is passed in and
 * its block type.
 */
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Enums;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [System.Serializable]
    public class MeasurementTimeBlock : AbstractTimeBlock
    {
        public MeasurementTimeBlock()
        {
        }

        public MeasurementTimeBlock(string formatString) : base(formatString)
        {
        }

        public MeasurementTimeBlock(FormatBase format)
            : base(format)
        {
        }

        public override byte[] GetBytes(TelegramDataPlace data)
        {
            // Uses the record's Timestamp, so the bytes describe when the measurement was taken,
            // not when the telegram is built.
            return GetBytes(data.Timestamp);
        }

        [System.Xml.Serialization.XmlIgnore]
        public override TelegramBlockTypes TypeId
        {
            get
            {
                return TelegramBlockTypes.MeasurementTime;
            }
        }

        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText("MeasurementTime");
        }
    }
}
