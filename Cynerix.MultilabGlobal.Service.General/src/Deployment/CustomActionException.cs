using System;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Deployment
{
    /// <summary>
    /// Without this attribute, throwing the exception across AppDomains fails with a
    /// SerializationException. Any field added later must also be written in an overridden
    /// GetObjectData and read back in the serialization constructor.
    /// </summary>
    [Serializable()]
    public class CustomActionException : System.ApplicationException
    {
        /// <summary>
        /// Constructors - public and non-public
        /// </summary>
        #region ConstructorsMethods
        public CustomActionException()
            :
            base()
        {
        }

        // Constructor which takes a message.
        public CustomActionException(string message) :
            base(message)
        {
        }

        // Constructor which takes a message and inner exception.
        public CustomActionException(string message, System.Exception inner) :
            base(message, inner)
        {
        }

        // Special constructor for serializing exceptions, is needed to cross AppDomains
        protected internal CustomActionException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
        }
        #endregion
    }
}
