using System;

namespace Cynerix.MultilabGlobal.Service.General.Constants
{
    /// <summary>
    /// Static class that handles all the constant values needed for Data aquisition (ADAM modules).
    /// </summary>
    public static class DataAquisitionConstants
    {
        /// <summary>
        /// The NAN value for all NAN values.
        /// </summary>
        public const double NanValue = -9999;

        /// <summary>
        /// The invalid sample value for all invalid sample values
        /// </summary>
        public const int InvalidSampleValue = 2147483647;

        /// <summary>
        /// Double Value indicating a temperature overflow
        /// </summary>
        public static double TemperatureOverflowValue = 2147483647 / Math.Pow(10, 3);

        /// <summary>
        /// Double value indicating a temperature underflow.
        /// </summary>
        public static double TemperatureUnderflowValue = -2147483648 / Math.Pow(10, 3);

        /// <summary>
        /// Double represents a CJC disconnect (out of range of hareware)
        /// </summary>
        public static double TemperatureNoCJC = 2147483646 / Math.Pow(10, 3);
    }
}
