using System;

namespace Cynerix.Core.Threading.Exceptions;

/// <summary>
/// Wraps a failure of a work item that was run by a consumer, so the caller gets it on its own
/// thread.
/// </summary>
public class ConsumeException : Exception
{
    public ConsumeException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
