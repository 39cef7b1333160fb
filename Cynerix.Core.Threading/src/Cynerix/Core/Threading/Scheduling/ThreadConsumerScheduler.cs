using System;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.Core.Threading.Exceptions;

namespace Cynerix.Core.Threading.Scheduling;

internal class ThreadConsumerScheduler : IScheduler
{
    private Thread? _internalThread; // nulled in dispose only

    /// <summary>
    /// Starts signalled so a wait before any work completes at once. It is reset on each
    /// notification and set when the loop drains.
    /// </summary>
    private readonly AsyncManualResetEvent _idleIndicator = new AsyncManualResetEvent(true);

    private readonly AutoResetEvent _enqueuedItemSignal = new AutoResetEvent(false);

    private readonly IDisposable _registration;
    private readonly CancellationToken _cancellationToken;
    private readonly string _uid;
    private readonly Func<Task<bool>> _customWorkDelegate;

    public ThreadConsumerScheduler(string uid, Func<Task<bool>> consumeDelegate,
        in CancellationToken cancellationToken)
    {
        _uid = uid;
        _cancellationToken = cancellationToken;
        _customWorkDelegate = consumeDelegate;

        // Register in such a way that it cancels worker thread waiting in wait for event. This will
        // result in shutting down the worker thread on application shutdown.
        _registration = _cancellationToken.Register(s =>
            {
                ((AutoResetEvent) s!).Set();
            },
            _enqueuedItemSignal);
    }

    public void StartScheduler()
    {
        // Start the work thread
        _internalThread = new Thread(() => DoWork()) { IsBackground = true, Name = $"Consumer thread ({_uid})" };
        _internalThread.Start();
    }

    public void NotifyOfNewWork()
    {
        // Reset before signalling, so a waiter cannot see idle between the enqueue and the start
        // of processing.
        _idleIndicator.Reset();
        _enqueuedItemSignal.Set();
    }

    private async Task DoWork()
    {
        try
        {
            while (!_cancellationToken.IsCancellationRequested)
            {
                try
                {
                    var hasMore = true;
                    // The delegate returns true while more work remains. The loop runs until it
                    // returns false.
                    while (hasMore)
                        hasMore = _customWorkDelegate.Invoke().GetAwaiter().GetResult();
                }
                catch (OperationCanceledException) when (_cancellationToken.IsCancellationRequested)
                {
                    // Ignored because of common cancellation pattern
                    break;
                }
                catch (Exception e)
                {
                    // Any other failure is logged and the loop keeps running, so one bad item does
                    // not stop the consumer.
                    Log.Critical(e, $"Major error occurred in the worker part of the thread scheduler for Consumer with ID '{_uid}'.");
                    // neither cancelled nor unhandled exception, hence continue
                }
                finally
                {
                    // Runs after every drain, even a failed one, so waiters are released before
                    // the thread blocks.
                    _idleIndicator.Set();

                    // Wait for next item to be enqueued. We don't mind about situations when this never occurs.
                    // At least we'll shut down the thread on application shutdown using the registration on our
                    // cancellation token.
                    _enqueuedItemSignal.WaitOne();
                }
            }
        }
        finally
        {
            // If the thread aborts let others know and get out processing
            _idleIndicator.Set();
        }
    }

    /// <summary>
    /// Matches by thread id, so it only detects a call made on the thread that runs DoWork.
    /// </summary>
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
                        { "ConsumerInternalThreadId", _internalThread!.ManagedThreadId },
                        { "CurrentThreadName", Thread.CurrentThread.Name }
                    }
                };
        }
    }

    public bool CurrentlyOnConsumerThread() =>
        _internalThread != null && Environment.CurrentManagedThreadId == _internalThread.ManagedThreadId;

    public Task WaitUntilIdle(in CancellationToken cancellationToken) => _idleIndicator.WaitAsync(cancellationToken);

    public void Dispose()
    {
        _enqueuedItemSignal.Dispose();
        // Neither the thread nor the loop is stopped here. The loop keeps running until the
        // general token is cancelled.
        _registration.Dispose();
        _internalThread = null;
    }
}
