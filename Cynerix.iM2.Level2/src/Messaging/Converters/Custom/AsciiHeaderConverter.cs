/*
 * Writes and reads a message header as text: the message id in a whole-number string field of
 * width 1, then the data count in one of width 2, the same two fields HeaderConverter stores in
 * binary.
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using Cynerix.iM2.Level2.Messaging.Telegrams;

namespace Cynerix.iM2.Level2.Messaging.Converters.Custom
{
    internal class AsciiHeaderConverter : CustomTypeConverterBase<HeaderTelegram>, IHeaderConverter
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
            // Widths 1 and 2 add up to the 3 reported by Length, and BuildType must read the same
            // widths in the same order.
            builder.CreateWholeNumberString(value.MessageId, 1).CreateWholeNumberString(value.DataCount, 2);
        }

        protected override HeaderTelegram BuildType(ByteArrayIterator iterator)
        {
            return new HeaderTelegram
            {
                MessageId = (byte)iterator.GetWholeNumberFromString(1),
                DataCount = iterator.GetWholeNumberFromString(2)
            };
        }
    }
}
