using System;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.Core.Threading.Exceptions;

namespace Cynerix.Core.Threading.Scheduling;

internal class TransientTaskConsumerScheduler : IScheduler
{
    /// <summary>
    /// One permit. It guards _taskRunning in NotifyOfNewWork and lets only one DoWork drain the
    /// queue at a time.
    /// </summary>
    private readonly SemaphoreSlim _taskRunningLock = new SemaphoreSlim(1, 1);
    private readonly AsyncManualResetEvent _idleIndicator = new AsyncManualResetEvent(true);

    // Task running indicator. The flag is used to indicate a running task processing the consumer workload.
    private bool _taskRunning;

    // Thread id of the internal scheduler task processing the consumer workload.
    private int? _taskId;

    // Consumer identifier and general cancellation token
    private readonly string _uid;
    private readonly CancellationToken _cancellationToken;

    // Custom work delegate
    private readonly Func<Task<bool>> _customWorkDelegate;

    public TransientTaskConsumerScheduler(string uid, Func<Task<bool>> consumeDelegate,
        in CancellationToken cancellationToken)
    {
        _uid = uid;
        _cancellationToken = cancellationToken;
        _customWorkDelegate = consumeDelegate;
    }

    public void StartScheduler()
    {
        // intentionally empty because nothing to start here. each task iteration will run in a thread
        // pool thread of the default task scheduler.
    }

    public void NotifyOfNewWork()
    {
        _idleIndicator.Reset();
        // Blocks the caller while a running DoWork holds the permit, since DoWork keeps it for its
        // whole drain.
        using (_taskRunningLock.AccessBlocking(_cancellationToken))
        {
            if (!_taskRunning)
            {
                _taskRunning = true;
                // Started while the permit is held. The new task then waits in AccessAsync until
                // NotifyOfNewWork releases it.
                Task.Factory.StartNew(DoWork, _cancellationToken);
            }
        }
    }

    private async Task DoWork()
    {
        // Recorded before the first await, so after a resume on another pool thread the id may not
        // match the thread actually running the work.
        _taskId = Thread.CurrentThread.ManagedThreadId;
        IDisposable? taskRunLock = null;

        try
        {
            taskRunLock = await _taskRunningLock.AccessAsync(_cancellationToken).ConfigureAwait(false);

            var infinit = true;
            while (infinit)
            {
                var repeat = true;
                while (repeat)
                    repeat = await _customWorkDelegate().ConfigureAwait(false);

                infinit = false;
                // Cleared while the permit is still held, so the next NotifyOfNewWork starts a
                // fresh task instead of assuming this one will see the new item.
                _taskRunning = false;
                _idleIndicator.Set();
            }
        }
        catch (Exception e)
        {
            // Work delegate failures and lock failures after cancellation both end here. The
            // finally block still releases waiters.
            Log.Critical(e, "Consumer {0} crashed. Major logic error.", _uid);
        }
        finally
        {
            taskRunLock?.Dispose();

            // If the task crashes, let others know and get out processing
            _taskRunning = false;
            _idleIndicator.Set();
        }
    }

    public void ThrowIfUnconcurrent()
    {
        if (CurrentlyOnConsumerThread())
        {
            Log.Critical($"A deadlock situation occurred in consumer {_uid}.");
            throw new ConsumerDeadlockException(
                "A consumer deadlock situation was detected. This exception was thrown to prevent that.")
                {
                    Data =
                    {
                        { "ConsumerName", _uid },
                        { "ConsumerInternalThreadId", _taskId },
                        { "CurrentThreadName", Thread.CurrentThread.Name }
                    }
                };
        }
    }

    public bool CurrentlyOnConsumerThread() =>
        _taskId != null && Environment.CurrentManagedThreadId == _taskId;

    public Task WaitUntilIdle(in CancellationToken cancellationToken) => _idleIndicator.WaitAsync(cancellationToken);

    public void Dispose() => _taskRunningLock.Dispose();
}
