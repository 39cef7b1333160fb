namespace Cynerix.iM2.Level2.Utils
{
    /// <summary>
    /// Extension methods for arrays and generic arrays.
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// Populates the whole array with value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="arr">The array to populate.</param>
        /// <param name="value">The value to set in array.</param>
        public static void Populate<T>(this T[] arr, T value)
        {
            // An empty array is left unchanged, and a null array throws. For example, new int[3]
            // with value 7 becomes {7, 7, 7}.
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = value;
            }
        }

        /// <summary>
        /// Converts a variable number of parameters into a typed array.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items">The items.</param>
        /// <returns></returns>
        public static T[] ToArray<T>(params T[] items)
        {
            // When an existing array is passed, that same instance is returned.
            return items;
        }
    }
}
