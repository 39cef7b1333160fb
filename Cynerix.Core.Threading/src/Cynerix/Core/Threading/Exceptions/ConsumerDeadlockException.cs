using System;

namespace Cynerix.Core.Threading.Exceptions;

/// <summary>
/// This exceptions type indicates a consumer deadlock situation. It could be caused because
/// a consumer request got initiated on the <see cref="IConsumer"/> thread.
/// </summary>
public class ConsumerDeadlockException : InvalidOperationException
{
    /// <summary>
    ///     Initializes a new instance of the
    ///     <see cref="T:Cynerix.Core.Threading.Exceptions.ConsumerDeadlockException" />
    ///     class.
    /// </summary>
    public ConsumerDeadlockException()
    {
    }

    /// <summary>
    ///     Initializes a new instance of the
    ///     <see cref="T:Cynerix.Core.Threading.Exceptions.ConsumerDeadlockException" />
    ///     class with a specified error message.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public ConsumerDeadlockException(string message) : base(message)
    {
    }

    /// <summary>
    ///     Initializes a new instance of the
    ///     <see cref="T:Cynerix.Core.Threading.Exceptions.ConsumerDeadlockException" />
    ///     class with a specified error message and a reference to the inner exception
    ///     that is the cause of this exception.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="innerException">
    ///     The exception that is the cause of the current exception, or
    ///     a null reference (Nothing in Visual Basic) if no inner exception is specified.
    /// </param>
    public ConsumerDeadlockException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
