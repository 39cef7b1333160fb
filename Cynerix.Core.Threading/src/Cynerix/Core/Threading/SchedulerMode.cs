namespace Cynerix.Core.Threading;

/// <summary>
/// Determines the execution mode of the consumer scheduler.
/// </summary>
public enum SchedulerMode
{
    /// <summary>
    /// The scheduler is based on its own dedicated thread which is created on construction
    /// of the <see cref="Consumer"/> type. The consumer is bound to this thread and hence the name of this enum value.
    /// </summary>
    DedicatedThread,
    /// <summary>
    /// The scheduler is based on the default task scheduler. Every time when a new item gets enqueued a new task is being spawned
    /// which will run until the queue(s) are emptied.
    /// </summary>
    ThreadPoolThreads,
    /// <summary>
    /// All pending work is processed on the very same thread which adds the new work to the consumer work queue. In this case,
    /// the <i>Execute*</i> methods work the same as the async variants just executing the customer workload on the very same thread. Note that this
    /// mode <b>is only usable</b> in trivial cases like rate limiting use cases or where it is guaranteed that no caller uses the consumer from within
    /// the consumer thread itself.
    /// </summary>
    /// <remarks>Prefer this mode for simple Rate-liming use cases only.</remarks>
    CallerThread
}
