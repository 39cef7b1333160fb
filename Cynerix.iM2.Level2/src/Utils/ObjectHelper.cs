namespace Cynerix.iM2.Level2.Utils
{
    /// <summary>
    /// Represents equality comparison for objects.
    /// </summary>
    public static class ObjectHelper
    {
        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="a">An instance of <see cref="object"/>.</param>
        /// <param name="b">An instance of <see cref="object"/>.</param>
        /// <returns>True if specfied instances are evaluated to be equal.</returns>
        public static bool ReferenceEquals(object a, object b)
        {
            // matching references
            if (a == b)
                return true;

            // Checks if a && b are null
            if (a == null && b == null)
                return true;

            // xor operation
            if ((a == null) ^ (b == null))
                return false;

            // matching value type values
            if (a.GetType().IsValueType && b.GetType().IsValueType)
            {
                // Boxed value types are compared by value, so for example two separately boxed 5s
                // are equal. For reference types only identity counts.
                if (a.Equals(b))
                    return true;
                return false;
            }

            // references do not match
            return false;
        }
    }
}
