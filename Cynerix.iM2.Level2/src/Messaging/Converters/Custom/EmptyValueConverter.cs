/*
 * Serves telegrams that carry no payload: encoding appends nothing to the builder, and decoding
 * reads nothing from the iterator.
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using Cynerix.iM2.Level2.Messaging.Telegrams;
using System;

namespace Cynerix.iM2.Level2.Messaging.Converters.Custom
{
    /// <summary>
    /// Converter that converts Nothing to byte[]
    /// </summary>
    public sealed class EmptyValueConverter : CustomTypeConverterBase<EmptyValue>
    {
        #region ConverterBase Implementation
        protected override void BuildByteArray(EmptyValue value, ByteArrayBuilder builder)
        {
            return;
        }

        protected override EmptyValue BuildType(ByteArrayIterator iterator)
        {
            // Every decode hands back the same shared instance rather than a new object.
            return EmptyValue.Instance;
        }
        #endregion
    }
}
