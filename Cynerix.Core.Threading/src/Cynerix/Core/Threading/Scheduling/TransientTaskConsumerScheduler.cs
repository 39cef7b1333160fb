using System;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.Core.Extensions.CLR;
using Cynerix.Core.Threading.Exceptions;

namespace Cynerix.Core.Threading.Scheduling;

internal class TransientTaskConsumerScheduler : IScheduler
{
    /// <summary>
    /// One permit. It guards _taskRunning and _newWork, held only for short checks, never for a
    /// drain.
    /// </summary>
    private readonly SemaphoreSlim _taskRunningLock = new SemaphoreSlim(1, 1);
    private readonly AsyncManualResetEvent _idleIndicator = new AsyncManualResetEvent(true);

    // Task running indicator. The flag is used to indicate a running task processing the consumer workload.
    private bool _taskRunning;

    // Set when work is added while a task drains, so that task drains once more before it ends.
    private bool _newWork;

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
        // The permit is held only for this check, so work added from a running item, or while
        // the consumer holds its queue guard, never waits for a drain.
        using (_taskRunningLock.AccessBlocking(_cancellationToken))
        {
            _idleIndicator.Reset();
            if (!_taskRunning)
            {
                _taskRunning = true;
                Task.Factory.StartNew(DoWork, _cancellationToken);
            }
            else
            {
                _newWork = true;
            }
        }
    }

    private async Task DoWork()
    {
        try
        {
            var infinit = true;
            while (infinit)
            {
                var repeat = true;
                while (repeat)
                {
                    // Recorded on the thread that runs the item and cleared when the call returns to
                    // await: after an await the work goes on on another pool thread, and this one
                    // serves unrelated work.
                    _taskId = Thread.CurrentThread.ManagedThreadId;
                    var work = _customWorkDelegate();
                    _taskId = null;
                    repeat = await work.ConfigureAwait(false);
                }

                using (await _taskRunningLock.Access(_cancellationToken).ConfigureAwait(false))
                {
                    // Work added during the drain runs in another round. Otherwise the flag is
                    // cleared under the permit, so the next NotifyOfNewWork starts a fresh task.
                    infinit = _newWork;
                    _newWork = false;
                    if (!infinit)
                    {
                        _taskRunning = false;
                        _idleIndicator.Set();
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Work delegate failures and lock failures after cancellation both end here.
            Log.Critical(e, "Consumer {0} crashed. Major logic error.", _uid);

            // If the task crashes, let others know and get out processing
            _taskId = null;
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
