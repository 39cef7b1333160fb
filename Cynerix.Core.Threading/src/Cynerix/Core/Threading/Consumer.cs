using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.Core.Threading.Work;

namespace Cynerix.Core.Threading;

/// <summary>
/// A <see cref="IConsumer"/> based on <see cref="ConsumerBase"/>: one FIFO queue whose work runs
/// one item after another on the scheduler's worker.
/// </summary>
public class Consumer : ConsumerBase, IConsumer
{
    private List<IWorkItem> _queue;

    public Consumer(string uid, SchedulerMode schedulerMode = SchedulerMode.DedicatedThread) : base(schedulerMode, uid)
    {
    }

    private protected override void CreateWorkItemContainer() => _queue = new List<IWorkItem>();

    private protected override int GetTotalWorkItemsCount() => _queue.Count;

    private protected override void OnClear(in DateTime reference)
    {
        var localReference = reference; // an 'in' parameter cannot be captured by a lambda
        _queue.RemoveAll(item => item.CancelIfOlderThan(in localReference));
    }

    private protected override IWorkItem OnDequeue()
    {
        if (_queue.Count == 0)
            return null;

        var item = _queue[0];
        _queue.RemoveAt(0);
        return item;
    }

    private protected override void OnDispose() => _queue.Clear();

    public void Execute(Action act)
    {
        var ct = PrepareSync();
        using var workItem = new WorkItemSync(Uid, act, ref ct);
        EnqueueItem(workItem, ct);
        workItem.WaitForCompletion();
    }

    public void Execute<TParameter>(Action<TParameter> act, TParameter parameter)
    {
        var ct = PrepareSync();
        using var workItem = new WorkItemSync.WithOneArgument<TParameter>(Uid, act, parameter, ref ct);
        EnqueueItem(workItem, ct);
        workItem.WaitForCompletion();
    }

    public TResult Execute<TResult>(Func<TResult> func)
    {
        var ct = PrepareSync();
        using var workItem = new WorkItemSync<TResult>(Uid, func, ref ct);
        EnqueueItem(workItem, ct);
        return workItem.WaitForResult();
    }

    public TResult Execute<TResult, TParameter>(Func<TParameter, TResult> func, TParameter parameter)
    {
        var ct = PrepareSync();
        using var workItem = new WorkItemSync<TResult>.WithOneArgument<TParameter>(Uid, func, parameter, ref ct);
        EnqueueItem(workItem, ct);
        return workItem.WaitForResult();
    }

    public async Task ExecuteAsync(Action<CancellationToken> act, CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationToken);
        var workItem = new WorkItemAsync(Uid, act, cts.Token);
        EnqueueItem(workItem, cts.Token);
        await workItem.Source.Task.ConfigureAwait(false);
    }

    public async Task ExecuteAsync<TParameter>(Action<TParameter, CancellationToken> act, TParameter parameter,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationToken);
        var workItem = new WorkItemAsync.WithOneArgument<TParameter>(Uid, act, parameter, cts.Token);
        EnqueueItem(workItem, cts.Token);
        await workItem.Source.Task.ConfigureAwait(false);
    }

    public async Task<TResult> ExecuteAsync<TResult>(Func<CancellationToken, TResult> func,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationToken);
        var workItem = new WorkItemAsync<TResult>(Uid, func, cts.Token);
        EnqueueItem(workItem, cts.Token);
        return await workItem.Source.Task.ConfigureAwait(false);
    }

    public async Task<TResult> ExecuteAsync<TResult, TParameter>(Func<TParameter, CancellationToken, TResult> func,
        TParameter parameter, CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationToken);
        var workItem = new WorkItemAsync<TResult>.WithOneArgument<TParameter>(Uid, func, parameter, cts.Token);
        EnqueueItem(workItem, cts.Token);
        return await workItem.Source.Task.ConfigureAwait(false);
    }

    /// <summary>
    /// A blocking call made on the worker would wait for itself, so it is rejected before the
    /// item is built.
    /// </summary>
    private CancellationToken PrepareSync()
    {
        ThrowIfDisposed();
        Scheduler.ThrowIfUnconcurrent();
        return CancellationToken;
    }

    private void EnqueueItem(IWorkItem newItem, CancellationToken cancellationToken)
    {
        using (QueueGuard.AccessBlocking(cancellationToken))
        {
            _queue.Add(newItem);
            Scheduler.NotifyOfNewWork();
        }
    }
}
