using System;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes
{
    /// <summary>
    /// A <see cref="System.Attribute"/> that handles if values must be within a range.
    /// </summary>
    public class IsInRange : Attribute
    {
        #region Properties

        /// <summary>
        /// Gets or sets the ranges.
        /// </summary>
        /// <value>
        /// The ranges.
        /// </value>
        public List<Tuple<decimal, decimal>> Ranges { get; set; }

        /// <summary>
        /// Gets or sets the minimum field name.
        /// </summary>
        /// <value>The minimum field name.</value>
        public string MinimumFieldName { get; set; }

        /// <summary>
        /// Gets or sets the maximum field name.
        /// </summary>
        /// <value>The maximum field name.</value>
        public string MaximumFieldName { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Allow zero's (or empty values).
        /// </summary>
        public bool AllowZeros { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IsInRange"/> class.
        /// </summary>
        /// <param name="minValue">The min value.</param>
        /// <param name="maxValue">The max value.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="allowZeros">True if zeros are allowed.</param>
        public IsInRange(double minValue, double maxValue, string errorMessage = "", bool allowZeros = false)
        {
            // conver the parameters to decimal.
            Ranges = new List<Tuple<decimal, decimal>>() { new Tuple<decimal, decimal>(Convert.ToDecimal(minValue), Convert.ToDecimal(maxValue)) };
            this.ErrorMessage = errorMessage;
            this.AllowZeros = allowZeros;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IsInRange"/> class.
        /// </summary>
        /// <param name="ranges">Multiple ranges to evaluate.</param>
        public IsInRange(params double[] ranges)
        {          
            // Setup the ranges by pairs.
            Ranges = new List<Tuple<decimal, decimal>>();
            // Values are read in min/max pairs, so the array must have an even length; an odd
            // length throws when ranges[i + 1] is read. An empty array gives an empty range list.
            // This constructor leaves ErrorMessage null and AllowZeros false.
            for(int i = 0; i < ranges.Length; i+=2)
            {
                // Convert.ToDecimal throws OverflowException for NaN, infinity or doubles outside
                // the decimal range.
                Ranges.Add(new Tuple<decimal, decimal>(Convert.ToDecimal(ranges[i]), Convert.ToDecimal(ranges[i + 1])));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IsInRange"/> class.
        /// </summary>
        /// <param name="minValue">The min value.</param>
        /// <param name="maxValue">The max value.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="allowZeros">True if zeros are allowed.</param>
        public IsInRange(decimal minValue, decimal maxValue, string errorMessage = "", bool allowZeros = false)
        {
            // No check is made that minValue is less than or equal to maxValue; the pair is stored
            // as given.
            Ranges = new List<Tuple<decimal, decimal>>() { new Tuple<decimal, decimal>(minValue, maxValue) };
            this.ErrorMessage = errorMessage;
            this.AllowZeros = allowZeros;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IsInRange"/> class.
        /// </summary>
        /// <param name="minValue">The min value.</param>
        /// <param name="maxValue">The max value.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="allowZeros">True if zeros are allowed.</param>
        public IsInRange(int minValue, int maxValue, string errorMessage = "", bool allowZeros = false)
        {
            // conver the parameters to decimal.
            Ranges = new List<Tuple<decimal, decimal>>() { new Tuple<decimal, decimal>(Convert.ToDecimal(minValue), Convert.ToDecimal(maxValue)) };
            this.ErrorMessage = errorMessage;
            this.AllowZeros = allowZeros;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IsInRange"/> class.
        /// </summary>
        /// <param name="minFieldName">The min field NAME.</param>
        /// <param name="maxFieldName">The max field NAME.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="allowZeros">True if zeros are allowed.</param>
        public IsInRange(string minFieldName, string maxFieldName, string errorMessage = "", bool allowZeros = false)
        {
            // This constructor leaves Ranges null, so a consumer must fall back on the values of
            // the named fields for the bounds.
            MinimumFieldName = minFieldName;
            MaximumFieldName = maxFieldName;
            this.ErrorMessage = errorMessage;
            this.AllowZeros = allowZeros;
        }
        #endregion Constructors
    }
}
