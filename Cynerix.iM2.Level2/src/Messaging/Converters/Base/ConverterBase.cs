namespace Cynerix.iM2.Level2.Messaging.Converters.Base
{
    /// <summary>
    /// Base class for all converters used in the comunication between L1 and L2.
    /// </summary>
    /// <typeparam name="T">Type that the converter should convert into bytes.</typeparam>
    public abstract class ConverterBase<T>
    {
        /// <summary>
        /// Internal constructor, so subclasses can only be defined inside this assembly.
        /// </summary>
        internal ConverterBase()
        {
        }

        /// <summary>
        /// Converts a value to an array of bytes.
        /// </summary>
        /// <param name="value">The value to be converted into bytes.</param>
        /// <returns>The result of the conversion.</returns>
        public abstract byte[] GetBytes(T value);

        /// <summary>
        /// Converts an array of bytes to a specified type.
        /// </summary>
        /// <param name="bytes">The array of bytes to be converted into a value.</param>
        /// <returns>The result of the convertion.</returns>
        public abstract T GetValue(byte[] bytes);
    }

}
