using System;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes
{
    /// <summary>
    /// A <see cref="System.Attribute"/> that defines if a value is required.
    /// </summary>
    public class IsRequired : Attribute
    {
        /// <summary>
        /// The error message.
        /// </summary>
        public string ErrorMessage = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsRequired"/> class.
        /// </summary>
        public IsRequired()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IsRequired"/> class.
        /// </summary>
        /// <param name="message">The error message.</param>
        public IsRequired(string message)
        {
            // A null message is stored as given, which the validator then treats the same as an
            // empty one.
            ErrorMessage = message;
        }
    }
}
