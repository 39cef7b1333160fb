/*
 * Declares a serializable exception derived from ApplicationException; every constructor only
 * forwards to the base class, so it adds no fields or behavior of its own.
 */
using System;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Protocols
{
    [Serializable()]
    public class ProtocolValidationException : System.ApplicationException
    {
        public ProtocolValidationException() : base() { }
        public ProtocolValidationException(string message) : base(message) { }
        public ProtocolValidationException(string message, System.Exception inner) : base(message, inner) { }
        /// <summary>
        /// The serialization runtime calls this constructor to rebuild an instance from serialized
        /// data, alongside the Serializable attribute.
        /// </summary>
        protected ProtocolValidationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
