using System;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes
{
    /// <summary>
    /// A <see cref="System.Attribute"/> that defines that the property must be an <seealso cref="System.Net.IPAddress"/>.
    /// </summary>
    public class IsIpAddress : Attribute
    {
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; set; }  
    }
}
