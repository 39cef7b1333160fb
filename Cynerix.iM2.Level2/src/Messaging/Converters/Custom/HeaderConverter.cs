/*
 * Encodes the message header in binary form: one byte of message id followed by a two-byte data
 * count, three bytes in all, matching Length.
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using Cynerix.iM2.Level2.Messaging.Telegrams;

namespace Cynerix.iM2.Level2.Messaging.Converters.Custom
{
    internal class HeaderConverter : CustomTypeConverterBase<HeaderTelegram>, IHeaderConverter
    {
        public int Length
        {
            get
            {
                return 3;
            }
        }

        protected override void BuildByteArray(HeaderTelegram value, ByteArrayBuilder builder)
        {
            builder.CreateByte(value.MessageId).CreateUshort(value.DataCount);
        }

        protected override HeaderTelegram BuildType(ByteArrayIterator iterator)
        {
            // Fields are read in the order BuildByteArray wrote them; swapping the two reads would
            // misread every header.
            return new HeaderTelegram
            {
                MessageId = iterator.GetByte(),
                DataCount = iterator.GetUshort()
            };
        }
    }
}
