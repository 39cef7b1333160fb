/*
 * Work item whose caller blocks until the work is done. A worker calls Invoke, which runs
 * InvokeEssence through Wrap and then sets the wait handle. A caller blocked in WaitForCompletion
 * wakes when the handle is set or the linked token fires, then rethrows any captured exception
 * with its original stack. Wrap turns every exception into a ConsumeException tagged with the
 * consumer id and stores it instead of throwing. CancelIfOlderThan and Dispose cancel the linked
 * source, which wakes the waiter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.Core.Threading.Exceptions;

namespace Cynerix.Core.Threading.Work
{
    internal abstract class WorkItemSyncBase : IWorkItem, IDisposable
    {
        private readonly string _consumerId;

        /// <summary>
        /// Linked to the caller's token, so the caller cancelling, CancelIfOlderThan or Dispose can
        /// each stop the wait.
        /// </summary>
        private          CancellationTokenSource _cts;
        private readonly ManualResetEventSlim    _waitHandle;
        /// <summary>
        /// Written by Wrap on whichever thread fails, then read by the waiter after the handle is
        /// set or the wait ends.
        /// </summary>
        private          Exception               _occurredException;


        protected WorkItemSyncBase(string consumerId, ref CancellationToken cancellationToken)
        {
            _consumerId = consumerId;
            _cts        = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            CancellationToken  = _cts.Token;
            _waitHandle = new ManualResetEventSlim();

            CreationDate = DateTime.Now;
        }


        protected CancellationToken CancellationToken { get; }

        private DateTime CreationDate { get; }


        /// <summary>
        /// The work finishes synchronously, so the returned task is already complete and carries no
        /// failure; failures reach the waiter through _occurredException.
        /// </summary>
        public Task Invoke()
        {
            try
            {
                Wrap(InvokeEssence);
            }
            finally
            {
                // Setting the handle in finally releases the waiter whatever happened during Wrap.
                _waitHandle.Set();
            }

            return Task.CompletedTask;
        }


        protected abstract void InvokeEssence();


        /// <summary>
        /// Returns true for any item created at or before reference, even a finished one.
        /// Cancelling wakes a waiter; InvokeEssence stops only where a subclass observes
        /// CancellationToken.
        /// </summary>
        public bool CancelIfOlderThan(in DateTime reference)
        {
            if (CreationDate <= reference)
            {
                _cts.Cancel();
                return true;
            }
            return false;
        }


        protected void WaitForCompletion()
        {
            // Waiting through Wrap turns a cancelled wait into a stored ConsumeException saying
            // the work was cancelled, which the next step rethrows.
            Wrap(() => _waitHandle.Wait(CancellationToken));

            if (_occurredException != null)
                ExceptionDispatchInfo.Capture(_occurredException).Throw();
        }
        

        public void Dispose()
        {
            DoDispose();
            GC.SuppressFinalize(this);
        }


        private void DoDispose()
        {
            // Cancelling before disposal wakes a thread blocked in WaitForCompletion, so the
            // handle is not disposed under a live Wait.
            _cts.Cancel();
            _waitHandle.Dispose();
            _cts.Dispose();
        }


        void Wrap(Action act)
        {
            try
            {
                act();
            }
            catch (AggregateException e) when (e.InnerExceptions.Count > 1)
            {
                // With several inner exceptions, the whole AggregateException is kept so none is
                // lost.
                _occurredException = new ConsumeException("An exception occurred while invoking a consumer work registration.", e)
                {
                    Data = { { "ConsumerId", _consumerId } }
                };
            }
            catch (AggregateException e) when (e.InnerExceptions.Count == 1)
            {
                // A single inner exception is unwrapped; for example, task.Wait failing with one
                // fault reports that fault directly. An AggregateException with no inner
                // exceptions falls through to the general catch.
                _occurredException = new ConsumeException("An exception occurred while invoking a consumer work registration.", e.InnerException ?? e)
                {
                    Data = { { "ConsumerId", _consumerId } }
                };
            }
            catch (OperationCanceledException e) when (CancellationToken.IsCancellationRequested)
            {
                // Only counted as cancellation when this item's own linked token fired; any other
                // OperationCanceledException is reported as an ordinary failure.
                _occurredException = new ConsumeException("The consumer work registration was cancelled.", e)
                {
                    Data = { { "ConsumerId", _consumerId } }
                };
            }
            catch (Exception e)
            {
                _occurredException = new ConsumeException("An exception occurred while invoking a consumer work registration.", e)
                {
                    Data = { { "ConsumerId", _consumerId } }
                };
            }
        }


        bool IWorkItem.CancelIfOlderThan(in DateTime reference)
        {
            return CancelIfOlderThan(in reference);
        }
    }
}
