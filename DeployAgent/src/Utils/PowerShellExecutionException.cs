/*
 * Exception whose only constructor takes a message and the underlying exception, passing both to
 * the base.
 */
using System;

namespace DeployAgent.Utils
{
    public class PowerShellExecutionException : Exception
    {
        public PowerShellExecutionException(String message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
