using System.Threading.Tasks;
using System;
using System.Threading;

namespace Cynerix.Core.Threading.Scheduling;

/// <summary>
/// Strategy that runs the consume delegate on a given kind of thread. It signals new work, reports
/// idle state and rejects calls that would wait on their own consumer thread.
/// </summary>
internal interface IScheduler : IDisposable
{
    /// <summary>
    /// Returns if the calling context is the thread where the scheduling is executed at tha moment.
    /// </summary>
    /// <returns>True if the context which requests this information is the <see cref="Consumer"/> thread.</returns>
    bool CurrentlyOnConsumerThread();

    /// <summary>
    /// Starts the scheduler with its desired thread execution context.
    /// </summary>
    void StartScheduler();

    /// <summary>
    /// Throws a <see cref="ConsumerDeadlockException"/> if this call comes from the internal consumer thread.
    /// </summary>
    void ThrowIfUnconcurrent();
    
    /// <summary>
    /// Make the internal consumer thread aware that new work was enqueued and hence the thread
    /// must leave sleeping mode in order to process all pending items.
    /// </summary>
    void NotifyOfNewWork();

    /// <summary>
    /// Wait for the scheduler to become idle where the provided <paramref name="cancellationToken"/> is used to
    /// cancel waiting until the wait handle will be tested the next time in case the specified
    /// token gets canceled.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token for cancellation while waiting.</param>
    /// <returns>A task which informs about completion of the wait.</returns>
    /// <remarks>
    /// After waiting for a scheduler to become idle, there is no guarantee anymore that the scheduler is idle when the
    /// closure code (in async form await) continues. For example work items might be added by other threads in the meantime.
    /// This depends on the timing. Same can be said for the provided cancellation token.
    /// </remarks>
    Task WaitUntilIdle(in CancellationToken cancellationToken);
}
