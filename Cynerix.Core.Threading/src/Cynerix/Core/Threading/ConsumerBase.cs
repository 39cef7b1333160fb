using System;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.Core.Threading.Scheduling;
using Cynerix.Core.Threading.Work;

namespace Cynerix.Core.Threading;

/// <summary>
/// Base of the consumers: owns the general token, the queue guard and the scheduler that runs
/// the consume delegate. Derived types hold the work item container.
/// </summary>
public abstract class ConsumerBase : IConsumerCore
{
    private readonly CancellationTokenSource _cts = new CancellationTokenSource();
    private volatile bool _disposed;

    protected ConsumerBase(SchedulerMode mode, string uid)
    {
        Uid = uid;
        CancellationToken = _cts.Token;
        // The container exists before the scheduler can ask for work.
        CreateWorkItemContainer();
        var token = CancellationToken;
        Scheduler = SchedulerFactory.CreateScheduler(mode, uid, Consume, ref token);
        Scheduler.StartScheduler();
    }

    public string Uid { get; }

    public CancellationToken CancellationToken { get; }

    private protected SemaphoreSlim QueueGuard { get; } = new SemaphoreSlim(1, 1);

    internal IScheduler Scheduler { get; }

    public int Count
    {
        get
        {
            ThrowIfDisposed();
            using (QueueGuard.AccessBlocking(CancellationToken))
                return GetTotalWorkItemsCount();
        }
    }

    private protected abstract void CreateWorkItemContainer();

    private protected abstract int GetTotalWorkItemsCount();

    private protected abstract void OnClear(in DateTime reference);

    /// <summary>Takes the next item, or null when all is done. Called under the queue guard.</summary>
    private protected abstract IWorkItem OnDequeue();

    private protected abstract void OnDispose();

    public void Clear()
    {
        ThrowIfDisposed();
        var reference = DateTime.Now;
        using (QueueGuard.AccessBlocking(CancellationToken))
            OnClear(in reference);
    }

    public bool CurrentlyOnConsumerThread() => Scheduler.CurrentlyOnConsumerThread();

    public Task WaitUntilAllIsProcessed(CancellationToken cancellationToken)
    {
        ThrowIfDisposed();
        return Scheduler.WaitUntilIdle(in cancellationToken);
    }

    public async Task WaitUntilAllIsProcessed(TimeSpan timeout)
    {
        using var cts = new CancellationTokenSource(timeout);
        await WaitUntilAllIsProcessed(cts.Token).ConfigureAwait(false);
    }

    private protected void ThrowIfDisposed()
    {
        if (_disposed)
            throw new ObjectDisposedException(Uid, "The consumer is disposed. No more actions are allowed on this instance.");
    }

    private protected TResult UseSafeQueueReadFrame<TQueue, TResult>(Func<TQueue, TResult> read, TQueue queue)
    {
        using (QueueGuard.AccessBlocking(CancellationToken))
            return read(queue);
    }

    /// <summary>
    /// The consume delegate: runs one item and tells the scheduler whether there was one. The
    /// guard is taken blocking, so a dedicated thread stays on its thread while it dequeues.
    /// </summary>
    private async Task<bool> Consume()
    {
        IWorkItem item;
        using (QueueGuard.AccessBlocking(CancellationToken))
            item = OnDequeue();

        if (item == null)
            return false;

        await item.Invoke().ConfigureAwait(false);
        return true;
    }

    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;

        // Cancelled before the scheduler is disposed, so the worker leaves its wait for new work.
        _cts.Cancel();
        Scheduler.Dispose();
        using (QueueGuard.AccessBlocking(CancellationToken.None))
            OnDispose();
        _cts.Dispose();
    }
}
