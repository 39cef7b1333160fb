/*
 * Work items that run an Action callback, with or without one stored argument, and then complete
 * Source with null. The callback runs synchronously inside InvokeEssence; WorkItemAsyncBase
 * decides cancellation and how exceptions are reported.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cynerix.Core.Threading.Work
{
    internal class WorkItemAsync : WorkItemAsyncBase<object>
    {
        private readonly Action<CancellationToken> _callback;


        public WorkItemAsync(string consumerId, Action<CancellationToken> callback, CancellationToken cancellationToken)
            : base(consumerId, ref cancellationToken)
        {
            _callback = callback;
        }


        protected override Task<bool> InvokeEssence(CancellationToken cancellationToken)
        {
            _callback.Invoke(cancellationToken);
            // TrySetResult returns false when Source was already cancelled by the token or by
            // CancelIfOlderThan. The callback has still run by then, and that false becomes the
            // returned bool.
            return Task.FromResult(Source.TrySetResult(null));
        }


        internal class WithOneArgument<TArgument> : WorkItemAsyncBase<object>
        {
            private readonly Action<TArgument, CancellationToken> _callback;
            private readonly TArgument                            _argument;


            public WithOneArgument(string consumerId, Action<TArgument, CancellationToken> callback, TArgument argument, CancellationToken cancellationToken)
                : base(consumerId, ref cancellationToken)
            {
                _callback = callback;
                _argument = argument;
            }


            protected override Task<bool> InvokeEssence(CancellationToken cancellationToken)
            {
                // Same flow as the argument-free item; the argument captured in the constructor is
                // passed to the callback on every Invoke.
                _callback.Invoke(_argument, cancellationToken);
                return Task.FromResult(Source.TrySetResult(null));
            }
        }
    }
}
