/*
 * Work items that run a Func callback, with or without a stored argument, and put its return value
 * into Source. When the value is itself a Task, it is awaited first, so Source completes only
 * after that task finishes or the token fires.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cynerix.Core.Threading.Work
{
    internal class WorkItemAsync<TResult> : WorkItemAsyncBase<TResult>
    {
        private readonly Func<CancellationToken, TResult> _callback;


        public WorkItemAsync(string consumerId, Func<CancellationToken, TResult> callback, CancellationToken cancellationToken)
            : base(consumerId, ref cancellationToken)
        {
            _callback = callback;
        }


        protected override async Task<bool> InvokeEssence(CancellationToken cancellationToken)
        {
            TResult result = _callback.Invoke(cancellationToken);
            // The Task object itself becomes the result, so for TResult Task<int> the caller gets
            // an already-completed task. A faulted task rethrows here and Invoke wraps it in a
            // ConsumeException; cancellation through WaitAsync is swallowed by Invoke's filter.
            if (result is Task task)
                await task.WaitAsync(cancellationToken).ConfigureAwait(false);
            return Source.TrySetResult(result);
        }


        internal class WithOneArgument<TArgument> : WorkItemAsyncBase<TResult>
        {
            private readonly Func<TArgument, CancellationToken, TResult> _callback;
            private readonly TArgument                                   _argument;


            public WithOneArgument(string consumerId, Func<TArgument, CancellationToken, TResult> callback, TArgument argument, CancellationToken cancellationToken)
                : base(consumerId, ref cancellationToken)
            {
                _callback = callback;
                _argument = argument;
            }


            protected override async Task<bool> InvokeEssence(CancellationToken cancellationToken)
            {
                TResult result = _callback.Invoke(_argument, cancellationToken);
                // Same handling as the argument-free variant, with the stored argument passed to
                // the callback.
                if (result is Task task)
                    await task.WaitAsync(cancellationToken).ConfigureAwait(false);
                return Source.TrySetResult(result);
            }
        }
    }
}
