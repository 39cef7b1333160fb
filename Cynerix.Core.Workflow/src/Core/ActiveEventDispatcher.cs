using Cynerix.Core.Workflow.Contracts;
using Cynerix.Core.Workflow.Queueing;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Cynerix.Core.Workflow.Core
{
    /// <summary>
    /// Core event dispatcher implementation that starts a new thread when run and dispatches
    /// events which are to be received in the new thread.
    /// </summary>
    public abstract class ActiveEventDispatcher : IActiveEventDispatcher
    {
        /// <summary>
        /// Set to null on disposal. Dispatch() checks IsDisposed under _dispatchLock before
        /// touching it, so it cannot enqueue into a released queue.
        /// </summary>
        private EventQueue _eventQueue;
        /// <summary>
        /// Auto-reset, so one Set() can cover several queued events. The inner loop drains until
        /// the count is zero, so a wake-up that finds the queue empty just waits again.
        /// </summary>
        private AutoResetEvent _eventSignal;
        private Thread _stmThread;

        // this is just used for tracing purposes:
        private int _stmThreadId = -1;

        // this lock is used to sync this.Dispatch()
        private readonly object _dispatchLock;

        // this lock is used to sync this.Run() and this.Dispose()
        private readonly object _syncLock;

        /// <summary>
        /// Gets whether traversal has been terminated.
        /// </summary>
        public bool IsTerminated { get; private set; }

        /// <summary>
        /// Gets whether traversal has been aborted.
        /// </summary>
        public bool IsAborted { get; private set; }

        /// <summary>
        /// Gets whether the instance has been disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Gets whether the dispatcher has been run and a state machine is being traversed.
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Gets any fatal exception that occurred within the statemachine thread.
        /// </summary>
        public Exception FatalException { get; private set; }

        /// <summary>
        /// Gets / sets whether dispatching is allowed in the statemachine thread.
        /// Normally the dispatcher will start a new thread when dispatching from the state machine thread.
        /// This setting can be adjusted when needed. For example, when running unit tests.
        /// </summary>
        public bool AllowDispatchInStmThread { get; set; }

        /// <summary>
        /// Is raised when an event handler has raised an unobserved exception.
        /// The event handler can be disposed and traversal can then continue.
        /// To enable this the handler must observe the 'Cancel' property of the event args.
        /// </summary>
        /// <remarks>
        /// When a fatal exception has occurred (has been thrown), and no event handler is
        /// registered, or the registered handlers do not cancel the exception, the exception
        /// will be rethrown on the calling thread.
        /// </remarks>
        public event DataCancelEventHandler<Exception> UnobservedException;

        /// <summary>
        /// Gets raised when traversal has been terminated.
        /// </summary>
        public event EventHandler Terminated;

        /// <summary>
        /// Is raised before an event is going to run.
        /// </summary>
        public event DataEventHandler<IEvent> Received;

        #region construction and destruction...

        /// <summary>
        /// Creates a new event dispatcher instance.
        /// </summary>
        public ActiveEventDispatcher()
        {
            _eventQueue = new EventQueue();
            _eventSignal = new AutoResetEvent(false);

            _dispatchLock = new object();
            _syncLock = new object();
        }

        /// <summary>
        /// Runs the event dispatcher by starting an internal thread within which all events are received.
        /// </summary>
        public void Run()
        {
            AssertRunsNotInStmThread();

            // make sure Dispose() cannot interfere:
            lock (_syncLock)
            {
                ThrowIfDisposed();

                // did we already start?
                if (!IsRunning)
                {
                    // A background thread does not keep the process alive if the dispatcher is
                    // never disposed.
                    _stmThread = new Thread(ProcessEventQueue)
                    {
                        IsBackground = true,
                    };
                    _stmThread.Start();
                    // RunsInStmThread() compares against this id. It is -1 before Run() and after
                    // Dispose().
                    _stmThreadId = _stmThread.ManagedThreadId;

                    // Called after the thread has started and before IsRunning is set, while still
                    // holding _syncLock.
                    OnRun();
                    IsRunning = true;
                }
            }
        }
        /// <summary>
        /// Body of the state machine thread. The loop ends only after Terminate(). An exception
        /// from a handler ends it too: it is stored in FatalException and terminates as aborted.
        /// Either way the thread then calls Dispose(), which reschedules itself to a task because
        /// it runs on this thread.
        /// </summary>
        private void ProcessEventQueue()
        {
            try
            {
                // initialize...

                AssertRunsInStmThread();

                // process events until queue is empty and signal is reset...

                while (!IsTerminated)
                {
                    // waits until a new event arrives:

                    _eventSignal.WaitOne();

                    // process events until none are left:

                    while (_eventQueue.Count() > 0)
                    {
                        // Termination is checked after every event. Events queued behind the
                        // terminating one are never handled and are released by Dispose().
                        var e = _eventQueue.Dequeue();
                        HandleReceivedEvent(e);

                        // stop once terminated:
                        if (IsTerminated)
                        {
                            // Leaves through the code below, so IsRunning is reset and Dispose()
                            // is still called.
                            break;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // to be rethrown on the calling thread:
                FatalException = e;

                // terminate, with erroneous result:

                Terminate(aborted: true);
            }

            // no longer running:

            IsRunning = false;

            // dispose native resources (after Terminate(), so users can use other instances in Terminated handler)

            Dispose();
        }
        /// <summary>
        /// Dispatches the event for receipt in state machine thread.
        /// </summary>
        /// <param name="evnt">The event to be dispatched.</param>
        public void Dispatch(IEvent evnt)
        {
            // Checked before the thread test, so a null event fails on the caller's thread, not
            // inside a task.
            if (evnt == null)
            {
                throw new ArgumentNullException("evnt", "You cannot dispatch NULL on an " + GetType().Name + ".");
            }

            // is this thread allowed to dispatch events and not start new thread?

            if (!AllowDispatchInStmThread && RunsInStmThread())
            {
                // no: so dispatch in separate thread instead:

                Task.Factory.StartNew(() => Dispatch(evnt));
                // The event is enqueued later by a task. Its order relative to events dispatched
                // meanwhile from other threads is not fixed.
                return;
            }

            // ensure thread-safe insertion:

            lock (_dispatchLock)
            {
                // Checked under the same lock Dispose() takes, so enqueueing cannot overlap with
                // the queue and signal being released.
                ThrowIfDisposed();

                // put event into queue:

                _eventQueue.Enqueue(evnt);

                // signal queue contains next event:

                _eventSignal.Set();
            }
        }
        /// <summary>
        /// Only reached from Dispose() under _syncLock. Blocks until the state machine thread has
        /// raised Terminated and exited. The handler must call Terminate() for the AbortEvent,
        /// otherwise the wait below does not return.
        /// </summary>
        private void Abort()
        {
            AssertRunsNotInStmThread();

            // not already shut down?
            if (IsRunning)
            {
                // not already terminated?

                if (!IsTerminated)
                {
                    // terminate stm thread by sending abort event:

                    var signal = new ManualResetEventSlim(false);

                    // Subscribed before dispatching so a fast termination cannot be missed.
                    Terminated += (sender, e) => { signal.Set(); };
                    if (IsTerminated) signal.Set();
                    Dispatch(new AbortEvent { AbortStateMachine = true });

                    // No timeout. Terminated is raised from a task, never on the state machine
                    // thread, so this wait does not depend on that thread being free.
                    signal.Wait();
                }

                // wait for stm thread to terminate:
                _stmThread.Join();
            }
        }
        /// <summary>
        /// Frees or resets unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // cannot dispose within state machine thread:

            if (RunsInStmThread())
            {
                // Abort() joins the state machine thread, and a thread joining itself would block
                // forever, so disposal is moved to another thread.
                Task.Factory.StartNew(Dispose);
                return;
            }

            // make sure Abort() cannot interfere:

            lock (_syncLock)
            {
                // Makes repeated Dispose() calls a no-op.
                if (!IsDisposed)
                {
                    // abort processing beforehand (does not return unless this is terminated):

                    Abort();

                    // make sure Dispatch() cannot interfere:

                    lock (_dispatchLock)
                    {
                        AssertRunsNotInStmThread();

                        // detach everything:

                        UnobservedException = null;
                        // Cleared only after Abort() has returned, so the Terminated subscription
                        // made in Abort() has already fired.
                        Terminated = null;
                        Received = null;
                        FatalException = null;
                        _eventQueue.Dispose();
                        _stmThread = null;
                        _stmThreadId = -1;
                        _eventQueue = null;
                        // Dispose() runs at most once because of IsDisposed, so this check only
                        // guards against a missing signal.
                        if (_eventSignal != null)
                        {
                            _eventSignal.Dispose();
                            _eventSignal = null;
                        }

                        // call derived implementation:

                        Dispose(disposing: true);

                        // mark instance as disposed:

                        IsDisposed = true;
                    }

                    // no need to process the finalizer now:

                    GC.SuppressFinalize(this);
                }
            }
        }

        #endregion

        #region the protected interface (called from within stm thread)...

        /// <summary>
        /// Terminates traversal as soon as the currently receiving event has been handled.
        /// </summary>
        /// <param name="aborted">Whether to signal that the traversal has been aborted.</param>
        protected void Terminate(bool aborted = false)
        {
            // Assert() only writes a trace line. A call from another thread still proceeds.
            AssertRunsInStmThread();

            // do not allow terminating more than once:
            if (!IsTerminated)
            {
                IsAborted = aborted;
                IsTerminated = true;
                // Raised asynchronously (see RaiseTerminated), so subscribers run after this
                // method returns.
                RaiseTerminated(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets called when the event dispatcher is about to run.
        /// </summary>
        protected virtual void OnRun()
        {
        }

        /// <summary>
        /// Gets called to handle a newly received event data.
        /// </summary>
        /// <param name="evnt">The received event.</param>
        protected abstract void OnHandleReceivedEvent(IEvent evnt);

        /// <summary>
        /// Frees or resets resources of the derived implementation.
        /// </summary>
        /// <param name="disposing">Whether called from Dispose().</param>
        protected abstract void Dispose(bool disposing);

        /// <summary>
        /// Raises the UnobservedException event.
        /// </summary>
        /// <param name="e">The event data.</param>
        private bool RaiseUnobservedException(CancelEventArgs<Exception> e)
        {
            // not cancelled means rethrow:
            var rethrow = true;

            // let subscribers handle it, so they can ignore and dispose themselves:

            var handler = UnobservedException;
            // The delegate is copied first, so a concurrent unsubscribe cannot null it between the
            // check and the call.
            if (handler != null)
            {
                handler(this, e);

                // happily cancelled: no need to rethrow:
                rethrow = !e.Cancel;
            }

            // True when nobody is subscribed or no subscriber set Cancel.
            return rethrow;
        }
        /// <summary>
        /// Raises the Received event.
        /// </summary>
        /// <param name="e">The event data.</param>
        private void RaiseReceived(EventArgs<IEvent> e)
        {
            AssertRunsInStmThread();

            if (Received != null)
            {
                Received(this, e);
            }
        }
        /// <summary>
        /// Raises the Terminated event.
        /// </summary>
        /// <param name="e">The event data.</param>
        private void RaiseTerminated(EventArgs e)
        {
            // handle event in caller thread:

            if (RunsInStmThread())
            {
                // Subscribers of Terminated never run on the state machine thread.
                Task.Factory.StartNew(() => RaiseTerminated(e));
                return;
            }

            if (Terminated != null)
            {
                Terminated(this, e);
            }
        }

        #endregion

        #region the private interface...

        private bool RunsInStmThread()
        {
            // No thread has id -1, so this is false before Run() and after Dispose().
            return Thread.CurrentThread.ManagedThreadId == _stmThreadId;
        }
        private void AssertRunsInStmThread()
        {
            Assert(RunsInStmThread(), "method can be only be called from the state machine thread");
        }
        private void AssertRunsNotInStmThread()
        {
            Assert(!RunsInStmThread(), "method can not be called from the state machine thread");
        }
        /// <summary>
        /// Never throws. A failed condition is only traced and execution continues.
        /// </summary>
        private void Assert(bool condition, string message)
        {
            if (!condition)
            {
                Trace.WriteLine(message);
            }
        }
        private void ThrowIfDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }
        private void HandleReceivedEvent(IEvent evnt)
        {
            AssertRunsInStmThread();

            // A throwing Received subscriber takes the same path as a failing handler.
            try
            {
                // notifies that event will be sent:
                RaiseReceived(new EventArgs<IEvent>(evnt));

                // deletegate handling of received event
                OnHandleReceivedEvent(evnt);
            }
            catch (Exception e)
            {
                // not cancelled means rethrow:
                var rethrow = true;

                // let subscribers handle it first, so they can dispose and do not rethrow if handled:

                try
                {
                    // If a subscriber throws, the failure is traced and rethrow stays true.
                    rethrow = RaiseUnobservedException(new CancelEventArgs<Exception>(e));
                }
                catch (Exception ex)
                {
                    // ignore:
                    Trace.WriteLine("failure raising unobserved exception: " + ex.Message);
                }

                if (rethrow)
                {
                    // Escapes to ProcessEventQueue. There it becomes FatalException and ends the
                    // thread as aborted.
                    throw new ApplicationException("failure receiving event: see inner exception for details", e);
                }
            }
        }
        #endregion
    }
}
