using System;

namespace Cynerix.iM2.Level2.Messaging.Converters.Base
{
    /// <summary>
    /// Provides common functionality that can be shared between all converters for primitive types.
    /// </summary>
    /// <typeparam name="T">The type that the converter is supposed to convert.</typeparam>
    public abstract class PrimitiveTypeConverterBase<T> : ConverterBase<T>
    {
        /// <summary>
        /// Gives the length in bytes of the value of type T.
        /// </summary>
        public abstract int Length { get; }

        /// <summary>
        /// Copies exactly the first Length bytes, so extra trailing bytes are ignored and the
        /// caller's array is not changed.
        /// </summary>
        protected byte[] GetData(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            if (bytes.Length < Length)
            {
                throw new ArgumentException(string.Format("The {0} parameter should contain at least {1} items.", "bytes", Length));
            }
            var dataBytes = new byte[Length];
            Array.Copy(bytes, dataBytes, Length);
            return dataBytes;
        }
    }
}
