/*
 * Work items that run a Func on a worker thread and keep its return value in a field for the
 * blocked caller. WaitForResult waits through WorkItemSyncBase and then returns that value, or
 * throws the captured exception instead. A returned Task is waited for on the worker, so the
 * caller receives a task that has finished.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cynerix.Core.Threading.Work
{
    internal class WorkItemSync<TResult> : WorkItemSyncBase
    {
        private readonly Func<TResult> _callback;
        private          TResult       _result;


        public WorkItemSync(string consumerId, Func<TResult> callback, ref CancellationToken cancellationToken)
            : base(consumerId, ref cancellationToken)
        {
            _callback = callback;
        }


        protected override void InvokeEssence()
        {
            // Stored before the wait below, so a value is kept even if that wait throws; the throw
            // itself stops WaitForResult from returning it.
            _result = _callback.Invoke();
            // A faulted task makes Wait throw an AggregateException, which Wrap unwraps when there
            // is a single fault. Cancelling the item's token ends the wait early.
            if (_result is Task task)
                task.Wait(CancellationToken);
        }


        public TResult WaitForResult()
        {
            WaitForCompletion();
            // Only reached when WaitForCompletion did not throw, which means the callback finished
            // or it was cancelled without a recorded exception.
            return _result;
        }


        internal class WithOneArgument<TArgument> : WorkItemSyncBase
        {
            private readonly Func<TArgument, TResult> _callback;
            private readonly TArgument                _argument;
            private          TResult                  _result;


            public WithOneArgument(string consumerId, Func<TArgument, TResult> callback, TArgument argument, ref CancellationToken cancellationToken)
                : base(consumerId, ref cancellationToken)
            {
                _callback = callback;
                _argument = argument;
            }


            protected override void InvokeEssence()
            {
                _result = _callback.Invoke(_argument);
                // Same handling as the argument-free item; the stored argument goes to the
                // callback.
                if (_result is Task task)
                    task.Wait(CancellationToken);
            }


            public TResult WaitForResult()
            {
                WaitForCompletion();
                // Returns this variant's own _result field, which WaitForCompletion guards the
                // same way.
                return _result;
            }
        }
    }
}
