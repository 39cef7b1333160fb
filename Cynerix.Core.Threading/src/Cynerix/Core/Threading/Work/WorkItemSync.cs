/*
 * Work items that run an Action, with or without one stored argument, on a worker thread while the
 * caller blocks. Each item exposes WorkItemSyncBase's protected WaitForCompletion publicly, so the
 * caller can wait and see any exception rethrown.
 */
using System;
using System.Threading;

namespace Cynerix.Core.Threading.Work
{
    internal class WorkItemSync : WorkItemSyncBase
    {
        private readonly Action _callback;


        public WorkItemSync(string consumerId, Action callback, ref CancellationToken cancellationToken)
            : base(consumerId, ref cancellationToken)
        {
            _callback = callback;
        }


        protected override void InvokeEssence()
        {
            // A null callback completes as a no-op instead of recording an exception.
            _callback?.Invoke();
        }


        /// <summary>
        /// new re-exposes the protected base method as public; it adds no behaviour.
        /// </summary>
        public new void WaitForCompletion()
        {
            base.WaitForCompletion();
        }


        internal class WithOneArgument<TArgument> : WorkItemSyncBase
        {
            private readonly Action<TArgument> _callback;
            private readonly TArgument         _argument;


            public WithOneArgument(string consumerId, Action<TArgument> callback, TArgument argument, ref CancellationToken cancellationToken)
                : base(consumerId, ref cancellationToken)
            {
                _callback = callback;
                _argument = argument;
            }


            protected override void InvokeEssence()
            {
                // The argument is passed exactly as stored when the item was created.
                _callback.Invoke(_argument);
            }


            public new void WaitForCompletion()
            {
                base.WaitForCompletion();
            }
        }
    }
}
