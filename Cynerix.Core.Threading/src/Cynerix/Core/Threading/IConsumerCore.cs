using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cynerix.Core.Threading;

/// <summary>
/// To be implemented by the protected threaded workbench which can be accessed concurrently.
/// </summary>
public interface IConsumerCore : IDisposable
{
    /// <summary>
    ///     Gets the current count of requests which are still waiting to be executed.
    /// </summary>
    /// <value>The count of still pending requests.</value>
    int Count { get; }

    /// <summary>
    ///     Clears the consumer queues from all pending requests.
    /// </summary>
    void Clear();

    /// <summary>
    /// Returns if the calling context is the thread where the scheduling is executed at tha moment.
    /// </summary>
    /// <returns>True if the context which requests this information is the <see cref="Consumer"/> thread.</returns>
    bool CurrentlyOnConsumerThread();

    /// <summary>
    ///     Gets a <see cref="CancellationToken"/> to ask for cancellation in downstream context.
    /// </summary>
    /// <value>The general linked cancellation token.</value>
    CancellationToken CancellationToken { get; }

    /// <summary>
    ///     Wait for this consumer to become idle where the provided cancellation token is used to
    ///     cancel waiting until the wait handle will be tested the next time in case the specified
    ///     token gets canceled.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token for cancellation while waiting.</param>
    /// <returns>A task which informs about completion of the wait.</returns>
    /// <remarks>
    ///     After waiting for a consumer to become idle, there is no guarantee anymore that the consumer is idle when the
    ///     closure code (in async form await) continues. For example work items might be added by other threads in the meantime.
    ///     This depends on the timing. Same can be said for the provided cancellation token.
    /// </remarks>
    Task WaitUntilAllIsProcessed(CancellationToken cancellationToken);

    /// <summary>
    ///     Wait for this consumer to become idle where the provided <paramref name="timeout"/> is used to
    ///     cancel waiting after the specified amount of time.
    /// </summary>
    /// <param name="timeout">A maximum amount of time to wait for the consumer to become idle.</param>
    /// <returns>A task which informs about completion of the wait.</returns>
    /// <remarks>
    ///     After waiting for a consumer to become idle, there is no guarantee anymore that the consumer is idle when the
    ///     closure code (in async form await) continues. For example work items might be added by other threads in the meantime.
    ///     This depends on the timing. Same can be said for the provided cancellation token.
    /// </remarks>
    Task WaitUntilAllIsProcessed(TimeSpan timeout);
}
