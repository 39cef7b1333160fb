/*
 * Base for work items whose outcome is reported through the Source TaskCompletionSource rather
 * than by blocking. Source ends cancelled if the token is already cancelled at construction, if
 * the token fires later, or if CancelIfOlderThan matches. Otherwise Invoke runs the subclass's
 * InvokeEssence, which sets the result. Outside a debugger, failures fault Source with a
 * ConsumeException instead of escaping. The token registration is disposed whenever this class
 * itself cancels Source.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.Core.Threading.Exceptions;

namespace Cynerix.Core.Threading.Work
{
    internal abstract class WorkItemAsyncBase<TResult> : IWorkItem
    {
        private readonly string                                  _consumerId;
        private readonly CancellationToken                       _cancellationToken;
        /// <summary>
        /// Stays null when the token was already cancelled at construction, because no registration
        /// is made then.
        /// </summary>
        private readonly CancellationTokenRegistration?          _cancelRegistration;


        protected WorkItemAsyncBase(string consumerId, ref CancellationToken cancellationToken)
        {
            _consumerId        = consumerId;
            _cancellationToken = cancellationToken;

            // This is local time, so the reference passed to CancelIfOlderThan must be local time
            // as well.
            CreationDate = DateTime.Now;

            // RunContinuationsAsynchronously stops awaiters' continuations from running on the
            // thread that completes Source, such as the thread inside the token's Cancel call.
            Source = new TaskCompletionSource<TResult>(TaskCreationOptions.RunContinuationsAsynchronously);

            if (_cancellationToken.IsCancellationRequested)
            {
                Source.SetCanceled();
            }
            else
            {
                // A static delegate with this as state avoids a closure per item. Register runs
                // the callback at once if the token fires between the check and this call.
                _cancelRegistration = _cancellationToken.Register(CancelAction, this);
            }

            // This covers that race. CancelAction ran before _cancelRegistration was assigned, so
            // its cleanup did nothing; here the registration now exists and is disposed.
            if (Source.Task.IsCanceled)
                CleanupInternalResources();
        }


        public TaskCompletionSource<TResult> Source { get; }

        private DateTime CreationDate { get; }


        protected abstract Task<bool> InvokeEssence(CancellationToken cancellationToken);

        
        public async Task Invoke()
        {
            // With a debugger attached, exceptions are not caught, so they escape Invoke at the
            // throw site and Source is not faulted.
            if (Debugger.IsAttached)
            {
                await InvokeEssence(_cancellationToken).ConfigureAwait(false);
            }
            else
            {
                try
                {
                    // An OperationCanceledException is swallowed only when this item's own token
                    // is cancelled; Source is then left to CancelAction.
                    await InvokeEssence(_cancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException e) when (_cancellationToken.IsCancellationRequested)
                {
                    // Operation was cancelled... just swallow
                }
                catch (Exception e)
                {
                    // Tags the exception with the consumer so handlers above can tell where it
                    // came from. It faults Source, so the awaiting caller gets it wrapped as a
                    // sync Execute does; rethrown, it would leave the caller waiting for ever.
                    e.Data["ConsumerId"] = _consumerId;
                    Source.TrySetException(new ConsumeException("An exception occurred while invoking a consumer work registration.", e));
                }
            }
        }
        
        
        /// <summary>
        /// Returns true whenever the item was created at or before reference, even if Source had
        /// already completed. The registration is cleaned up only if this call did the cancelling.
        /// For example, an item created at 12:00:00 with reference 12:00:05 returns true; with
        /// reference 11:59:59 it returns false.
        /// </summary>
        public bool CancelIfOlderThan(in DateTime reference)
        {
            if (CreationDate <= reference)
            {
                if (Source.TrySetCanceled())
                    CleanupInternalResources();
                return true;
            }
            return false;
        }


        private void CleanupInternalResources()
        {
            _cancelRegistration?.Dispose();
        }


        /// <summary>
        /// One delegate is shared by every instance of a closed generic type. Passing the token to
        /// TrySetCanceled makes the resulting cancellation carry that token.
        /// </summary>
        private static readonly Action<object> CancelAction
            = state =>
              {
                  var @this = (WorkItemAsyncBase<TResult>)state;
                  if (@this.Source.TrySetCanceled(@this._cancellationToken))
                      @this.CleanupInternalResources();
              };


        bool IWorkItem.CancelIfOlderThan(in DateTime reference)
        {
            return CancelIfOlderThan(in reference);
        }
    }
}
