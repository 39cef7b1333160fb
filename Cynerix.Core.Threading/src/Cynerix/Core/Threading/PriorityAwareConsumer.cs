using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.Core.Extensions.CLR;
using Cynerix.Core.Threading.Work;

namespace Cynerix.Core.Threading
{
    /// <summary>
    /// A <see cref="IPriorityAwareConsumer{TPriority}"/> based on <see cref="ConsumerBase"/>.
    /// Allows for queuing work with different priorities.
    /// </summary>
    /// <typeparam name="TPriority">An enum type for priority of work item.</typeparam>
    public sealed class PriorityAwareConsumer<TPriority> : ConsumerBase, IPriorityAwareConsumer<TPriority> where TPriority : Enum
    {
        Dictionary<TPriority, List<IWorkItem>> _queues;

        /// <inheritdoc cref="IConsumerCore"/>
        public PriorityAwareConsumer(SchedulerMode schedulerMode, string uid = "unspecified") : base(schedulerMode, uid)
        {
        }

        /// <summary>
        /// Initializes the work item container of the <see cref="ConsumerBase"/>.
        /// </summary>
        private protected override void CreateWorkItemContainer()
        {
            _queues = new Dictionary<TPriority, List<IWorkItem>>();
            // Each value is converted to its underlying numeric type so that values are ordered by
            // number rather than by name.
            var numericTypeOfEnum = Enum.GetUnderlyingType(typeof(TPriority));

            // Queues are inserted from the highest numeric value to the lowest, because OnDequeue
            // takes the first non-empty queue in enumeration order. For example, Low=0, High=5
            // gives High first. An enum with two names for one value yields that value twice, so
            // repeated values are removed before they are added.
            foreach (var priority in
                Enum.GetValues(typeof(TPriority)).Cast<TPriority>().Distinct()
                    .OrderByDescending(p => Convert.ChangeType(p, numericTypeOfEnum)))
            {
                _queues.Add(priority, new List<IWorkItem>());
            }
        }

        /// <summary>
        /// Gets the total work item count. (thread-safe)
        /// </summary>
        /// <returns>The total work item count.</returns>
        private protected sealed override int GetTotalWorkItemsCount()
        {
            var total = 0;
            foreach (var queue in _queues)
            {
                // Counts from all priorities are summed. An empty consumer gives 0.
                total += queue.Value.Count;
            }

            return total;
        }

        /// <summary>
        /// Cleans all queues in parallel.
        /// </summary>
        private protected sealed override void OnClear(in DateTime reference)
        {
            var localReference = reference; // an 'in' parameter cannot be captured by a lambda

            Parallel.ForEach(_queues.Values, queue =>
            {
                // The matches are copied with ToArray before removal, because removing from a List
                // while it is enumerated throws. Each worker touches only its own list.
                foreach (var item in queue.Where(q => q.CancelIfOlderThan(in localReference)).ToArray())
                {
                    queue.Remove(item);
                }
            });
        }

        /// <summary>
        /// Gets the count of work item for the provided priority.
        /// </summary>
        public int GetCountForPriority(TPriority priority)
        {
            ThrowIfDisposed();
            // Unlike enqueueing, an unknown priority here throws KeyNotFoundException rather than
            // ArgumentException.
            return UseSafeQueueReadFrame(targetQueue => targetQueue.Count, _queues[priority]);
        }

        /// <summary>
        /// Enqueue a work item with <see cref="Action{TParameter}"/>.
        /// </summary>
        /// <param name="act">The action that need to be executed.</param>
        /// <param name="priority">The priority of the work item.</param>
        /// <param name="cancellationToken"></param>
        public async Task ExecuteAsync(Action<CancellationToken> act, TPriority priority,
            CancellationToken cancellationToken = default)
        {
            ThrowIfDisposed();
            // The linked source cancels when either the consumer-wide token or the caller's token
            // cancels. It is disposed only after the item's task completes, so the token stays
            // valid while the item waits and runs.
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationToken);

            // ACT
            var ct = cts.Token;
            var workItem = new WorkItemAsync(Uid, act, ct);

            // An unknown priority surfaces here as an ArgumentException, before any result is
            // awaited.
            await EnqueueItem(workItem, priority, ct);
            // This completes when the scheduler has run the item, or it faults or cancels with it.
            await workItem.Source.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Enqueue a work item with <see cref="Action{TParameter}"/>, with the specified parameter.
        /// </summary>
        /// <param name="act">The action that need to be executed.</param>
        /// <param name="priority">The priority of the work item.</param>
        /// <param name="cancellationToken"></param>
        public async Task ExecuteAsync<TParameter>(Action<TParameter, CancellationToken> act, TParameter parameter,
            TPriority priority, CancellationToken cancellationToken = default)
        {
            ThrowIfDisposed();
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationToken);

            // ACT
            var ct = cts.Token;
            var workItem = new WorkItemAsync.WithOneArgument<TParameter>(Uid, act, parameter, ct);

            await EnqueueItem(workItem, priority, ct);
            await workItem.Source.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Enqueue a work item with <see cref="Func{TResult}"/>.
        /// </summary>
        /// <typeparam name="TResult">The return type of the provided function.</typeparam>
        /// <param name="func">The function that need to be executed.</param>
        /// <param name="priority">The priority of the work item.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>The result of the provided function.</returns>
        public async Task<TResult> ExecuteAsync<TResult>(Func<CancellationToken, TResult> func, TPriority priority,
            CancellationToken cancellationToken = default)
        {
            ThrowIfDisposed();
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationToken);

            // FUNC
            var ct = cts.Token;
            var workItem = new WorkItemAsync<TResult>(Uid, func, ct);

            await EnqueueItem(workItem, priority, ct);

            return await workItem.Source.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Enqueue a work item with <see cref="Func{TResult}"/>, with the specified parameter.
        /// </summary>
        /// <typeparam name="TResult">The return type of the provided function.</typeparam>
        /// <param name="func">The function that need to be executed.</param>
        /// <param name="priority">The priority of the work item.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>The result of the provided function.</returns>
        public async Task<TResult> ExecuteAsync<TResult, TParameter>(Func<TParameter, CancellationToken, TResult> func,
            TParameter parameter, TPriority priority, CancellationToken cancellationToken = default)
        {
            ThrowIfDisposed();
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationToken);

            // Func
            var ct = cts.Token;
            var workItem = new WorkItemAsync<TResult>.WithOneArgument<TParameter>(Uid, func, parameter, ct);

            await EnqueueItem(workItem, priority, ct);

            return await workItem.Source.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Enqueues the work item according to its priority.
        /// </summary>
        private async Task EnqueueItem(IWorkItem newItem, TPriority priority, CancellationToken cancellationToken)
        {
            // Waiting for the guard honours the linked token, so a cancelled call never adds its
            // item.
            using (await QueueGuard.Access(cancellationToken))
            {
                try
                {
                    // A value cast from a number that no name defines has no queue. The lookup
                    // failure is rethrown as an ArgumentException carrying the value and the
                    // consumer id.
                    _queues[priority].Add(newItem);
                }
                catch (KeyNotFoundException ex)
                {
                    throw new ArgumentException($"The provided priority is unknown.", nameof(priority), ex)
                    {
                        Data =
                        {
                            { "UnknownPriorityValue", priority.ToString() },
                            { "ConsumerId", Uid }
                        }
                    };
                }

                // The scheduler is notified only after the item is in its queue and while the
                // guard is held, so a dequeue triggered by the notification can find it.
                Scheduler.NotifyOfNewWork();
            }
        }

        /// <summary>
        /// The scheduler calls this function when it needs to pick a work item from queue to execute it.
        /// </summary>
        /// <returns>A <see cref="IWorkItem"/></returns>
        private protected override IWorkItem OnDequeue()
        {
            // queues is ordered descending by the value of priorities
            foreach (var priority in _queues)
            {
                if (priority.Value.Count != 0)
                {
                    // Index 0 holds the oldest item, so order within one priority is first in,
                    // first out.
                    var item = priority.Value[0];
                    priority.Value.Remove(item);
                    return item;
                }
            }

            // Returning null means every queue is empty.
            return null;
        }

        /// <summary>
        /// Disposes the work item container of the object.
        /// </summary>
        private protected sealed override void OnDispose()
        {
            foreach (var queue in _queues)
            {
                queue.Value.Clear();
            }

            // After this no priority has a queue, so any lookup by priority would fail.
            _queues.Clear();
        }
    }
}
