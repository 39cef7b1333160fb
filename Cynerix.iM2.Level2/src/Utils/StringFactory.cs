namespace Cynerix.iM2.Level2.Utils
{
    using System;
    using System.Text;

    /// <summary>
    /// Provides methods that relate to string creation.
    /// </summary>
    public static class StringFactory
    {
        /// <summary>
        /// Creates an instance of <see cref="string"/> with the specified character and size.
        /// </summary>
        /// <param name="character">An instance of <see cref="char"/>.</param>
        /// <param name="size">Size of the resulting <see cref="string"/>.</param>
        /// <returns>An instance of <see cref="string"/>.</returns>
        public static string CreateString(char character, int size)
        {
            // Negative sizes are rejected; a size of zero gives an empty string without allocating
            // an array.
            if (size < 0)
                throw new ArgumentOutOfRangeException("size");

            if (size == 0)
                return string.Empty;

            var chars = new char[size];
            chars.Populate(character);

            return new string(chars);
        }

        /// <summary>
        /// Resizes a string to specified size.
        /// </summary>
        /// <param name="value">An instance of <see cref="string"/>.</param>
        /// <param name="size">Size of the resulting <see cref="string"/>.</param>
        /// <param name="paddingChar">A character that will be used to pad the string if the string is smaller than the size.</param>
        /// <returns>An instance of <see cref="string"/>.</returns>
        public static string Resize(string value, int size, char paddingChar)
        {
            // A null value is treated as empty, so with size 3 and a space for padding, null gives
            // three spaces and "ABCDE" gives "ABC".
            if (size < 0)
                throw new ArgumentOutOfRangeException("size");

            if (size == 0)
                return string.Empty;

            // handle null value
            value = value ?? string.Empty;

            // cut it at the end
            if (value.Length > size)
                value = value.Substring(0, size);

            // pad it at the end
            if (value.Length < size)
            {
                var sb = new StringBuilder(value);
                while (sb.Length < size)
                    sb.Append(paddingChar);
                value = sb.ToString();
            }

            return value;
        }
    }
}
