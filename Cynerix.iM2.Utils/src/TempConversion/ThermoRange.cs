/*
 * Holds one range entry for a thermo function: bounds, an order and coefficients, all set only by
 * the constructor, since the setters are private.
 */
using System;

namespace Cynerix.iM2.Utils.TempConversion
{
    /// <summary>
    /// Class holding ranges for thermo functions
    /// </summary>
    internal class ThermoRange
    {
        public Double RangeMin { get; private set; }
        public Double RangeMax { get; private set; }
        public int Order { get; private set; }
        public Double[] Coefficients { get; private set; }

        public ThermoRange(Double rangeMin, Double rangeMax, int order, Double[] coefficients)
        {
            RangeMin = rangeMin;
            RangeMax = rangeMax;
            Order = order;
            // The caller's array is kept by reference, not copied.
            Coefficients = coefficients;
        }
    }
}
