using System;

namespace Cynerix.Core.Protocols.Rvp.Exceptions
{
    /// <summary>
    /// The exception is thrown when an RVP instance detects a data protocol violation.
    /// </summary>
    [Serializable]
    public class RvpProtocolViolationException : ArgumentException
    {
        /// <summary>
        /// Constructors are internal, so only this assembly can raise the exception.
        /// </summary>
        internal RvpProtocolViolationException()
        {
        }

        internal RvpProtocolViolationException(string message) : base(message)
        {
        }

        internal RvpProtocolViolationException(string message, string paramName) : base(message, paramName)
        {
        }

        internal RvpProtocolViolationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
