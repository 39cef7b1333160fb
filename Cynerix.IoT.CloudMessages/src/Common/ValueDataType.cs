namespace Cynerix.IoT.CloudMessages.Common {
    /// <summary>
    /// Enumeration describing the underlying type of numeric values.
    /// It is a strong indication on how the values need to be parsed.
    /// </summary>
    public enum ValueDataType {
        /// <summary>
        /// Represents a signed or unsgined byte. Check decimals to tell the apart.
        /// </summary>
        Byte,
        /// <summary>
        /// Represents a boolean.
        /// </summary>
        Boolean,
        /// <summary>
        /// Represents a signed 32-bit integer.
        /// </summary>
        Int,
        /// <summary>
        /// Represents a 32-bit IEE754 floating point type.
        /// </summary>
        Float,
        /// <summary>
        /// Represents a 64-bit IEE754 floating point type.
        /// </summary>
        Double,
        /// <summary>
        /// Represents a string or array of chars.
        /// </summary>
        Text,
        /// <summary>
        /// Represents a point in time as ISO8601 string.
        /// </summary>
        Timestamp,
        /// <summary>
        /// Reprensents a signed or unsigned 64-bit integer. Check if decimals is 0 to tell the apart.
        /// <para>
        /// If actual values are small (smaller than 4294967295), the JSON payload will still report the value type as "Int64".
        /// For channels where values are expected to be bigger than that, the type "Int64" will be chosen.
        /// </para>
        /// </summary>
        Int64,
    }
}
