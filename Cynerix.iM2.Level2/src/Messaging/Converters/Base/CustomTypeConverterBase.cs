namespace Cynerix.iM2.Level2.Messaging.Converters.Base
{
    /// <summary>
    /// Base class for all telegram converters.
    /// Converters take Level2 objects and convert them to a byte array to be sent to Level1 for execution.
    /// </summary>
    /// <typeparam name="T">Specifies the type of the converter.</typeparam>
    public abstract class CustomTypeConverterBase<T> : ConverterBase<T>
    {
        /// <summary>
        /// Build a byte array from a L2 Telegram.
        /// </summary>
        /// <param name="value">Telegram that contains all information that needs to be build into a byte array.</param>
        /// <param name="builder">Helper class that allows to build specific types from a byte array.
        ///  <remarks>
        /// The types can be built into the byte array in the same append order.
        /// </remarks>
        /// </param>
        protected abstract void BuildByteArray(T value, ByteArrayBuilder builder);


        /// <summary>
        /// Build a spesific telegram from the given byte array of data.
        /// </summary>
        /// <param name="iterator">Helper class that allows to iterate over an byte array and extract data from it.</param>
        /// <returns>The telegram built from the iterator bytes.</returns>
        protected abstract T BuildType(ByteArrayIterator iterator);


        /// <summary>
        /// Sealed so that every derived converter goes through the builder; derived classes
        /// override BuildByteArray instead.
        /// </summary>
        public sealed override byte[] GetBytes(T value)
        {
            ByteArrayBuilder returnByte = new ByteArrayBuilder();
            BuildByteArray(value, returnByte);
            return returnByte.GetResult();
        }

        /// <summary>
        /// Fields come out in the order BuildType reads them; a mismatch with BuildByteArray shifts
        /// every later field.
        /// </summary>
        public sealed override T GetValue(byte[] bytes)
        {
            return BuildType(new ByteArrayIterator(bytes));
        }
    }
}
