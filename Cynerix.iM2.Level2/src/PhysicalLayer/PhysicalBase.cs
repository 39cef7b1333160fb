using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Cynerix.iM2.Dal;
using Cynerix.iM2.General.Extensions;
using Cynerix.iM2.General.Tasks;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.Utils;
using Cynerix.iM2.Logging;

namespace Cynerix.iM2.Level2.PhysicalLayer
{
    /// <summary>
    /// Implements the PhysicalLayer interop contract.
    /// </summary>
    public abstract class PhysicalBase : IPhysical
    {
        /// <summary>
        /// Indicates whether this instance is currently disposing or not,
        /// in order to avoid double disposing attempt.
        /// </summary>
        private volatile bool disposing;

        /// <summary>
        /// Indicates whether the instance is disposed or not, taking into
        /// account that the client can attempt several times to dispose
        /// instances.
        /// </summary>
        private volatile bool disposed;

        #region Inner Objects

        /// <summary>
        /// Indicates the thread that processes all outgoing stuff.
        /// </summary>
        protected Consumer writeThread;

        /// <summary>
        /// Indicates the thread that processes all incoming stuff.
        /// </summary>
        protected Consumer readThread;

        #endregion

        public abstract void CloseAndCleanUp();

        #region Rx Backlog

        /// <summary>
        /// Indicates the backlog of all received data by this instance.
        /// </summary>
        protected List<Transmission> rxBacklog = new List<Transmission>();

        /// <summary>
        /// The thread lock object for the rx backlog operations.
        /// </summary>
        private object rxBacklogLock = new object();

        #endregion

        #region Initialization and Destruction

        /// <summary>
        /// Initializes a new instance of PhysicalBase.
        /// </summary>
        public PhysicalBase()
        {
            // Zero keeps no backlog entries, since the trimming loop removes every entry once the
            // count exceeds the capacity; derived classes raise it after construction.
            RxBacklogCapacity = 0; 
            try
            {
                // The virtual call runs before any derived constructor body, so overrides must
                // only rely on fields with initializers; a failure is logged and then rethrown, so
                // no instance is returned.
                this.InitializeComponent();
            }
            catch (Exception x)
            {
                SyncLogger.LogException(x, String.Format("{0} initialization failure: {1}", this.GetType().Name, x.Message));
                throw;
            }
        }

        /// <summary>
        /// Runs on the finalizer thread; any exception is logged and swallowed so that the
        /// finalizer thread never sees it.
        /// </summary>
        ~PhysicalBase()
        {
            try
            {
                this.Dispose(false);
            }
            catch (Exception x)
            {
                SyncLogger.LogException(x, String.Format("{0} destructor failure: {1}", this.GetType().Name, x.Message));
            }
        }

        #endregion

        #region Interface IPhysical Implementation

        /// <summary>
        /// Indicates an event of data received from the underlying socket
        /// server.
        /// </summary>        
        public event Action<object, byte[]> Read;

        /// <summary>
        /// Indicates an event raised to log messages.
        /// </summary>        
        public event Action<object, string> LogMessage;

        /// <summary>
        /// Indicates the event raised when the object is disposed.
        /// </summary>
        public event EventHandler Disposed;


        /// <summary>
        /// Indicates whether this instance is currently disposing or not,
        /// in order to avoid double disposing attempt.
        /// </summary>
        public bool IsDisposing
        {
            get { return this.disposing; }
        }

        /// <summary>
        /// Indicates whether the instance is disposed or not, taking into
        /// account that the client can attempt several times to dispose
        /// instances.
        /// </summary>
        public bool IsDisposed
        {
            get { return this.disposed; }
        }

        /// <summary>
        /// Indicates the lock object used to synchronize shared state access.
        /// </summary>
        public virtual object ThisLock
        {
            // Locking on the instance itself means outside code that locks this object contends
            // with Write, Send, ProcessData and Dispose.
            get { return this; }
        }

        /// <summary>
        /// Gets or sets the maximum number of in-memory entries to keep in reference to the
        /// data transmitted/received by this instance.
        /// </summary>
        public int RxBacklogCapacity
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates all data received by this instance.
        /// </summary>
        public ReadOnlyCollection<Transmission> RxBacklog
        {
            get
            {
                lock (this.rxBacklogLock)
                {
                    // The copy is made under the backlog lock, so callers get a snapshot that
                    // later receptions do not change; after disposal the list is null and this
                    // throws.
                    return new ReadOnlyCollection<Transmission>(this.rxBacklog.ToList());
                }
            }
        }

        /// <summary>
        /// Attempts to transmit data to the remote running process. The target of
        /// transmitted data is specific for every class derving from plaform.        
        /// </summary>
        /// <param name="data">the data to transmit.</param>        
        /// <exception cref="InvalidOperationException">the instance is disposing.</exception>
        /// <exception cref="ObjectDisposedException">the instance has been disposed.</exception>
        public void Write(byte[] data)
        {
            // Checked before queuing so callers fail fast; the queued action checks again, because
            // disposal may begin while the item waits in the write queue.
            this.ThrowIfDisposed();
            lock (this.ThisLock)
            {                                
                // Write returns at once; failures inside the queued action are only logged and
                // raised as Level2 log messages, never returned to the caller.
                this.writeThread.Post(arg =>
                {
                    try
                    {
                        this.ThrowIfDisposed();
                        this.OnWrite(arg);
                    }
                    catch (Exception x)
                    {                        
                        SyncLogger.LogException(x, String.Format("{0} failure unicasting message: {1}", this.GetType().Name, x.Message));
                        this.RaiseLevel2Log(String.Format("{0} failure unicasting message: {1}", this.GetType().Name, x.Message));
                    }
                }, data);                
            }
        }

        /// <summary>
        /// Directly transmits data to the remote running process. Exceptions, if any, are coursed back
        /// to the blocked caller thread.
        /// </summary>
        public void Send(byte[] data)
        {
            this.ThrowIfDisposed();
            // Send blocks until the queued write has run, and the exception captured on the write
            // thread is rethrown here wrapped in a TargetInvocationException.
            ManualResetEventSlim signal = new ManualResetEventSlim(false);
            Exception lastException = null;

            lock (this.ThisLock)
            {
                this.writeThread.Post(arg =>
                {
                    try
                    {
                        this.ThrowIfDisposed();
                        this.OnWrite(arg);
                    }
                    catch (Exception x)
                    {
                        lastException = x;
                        SyncLogger.LogException(x, String.Format("{0} failure unicasting message: {1}", this.GetType().Name, x.Message));
                        this.RaiseLevel2Log(String.Format("{0} failure unicasting message: {1}", this.GetType().Name, x.Message));
                    }
                    finally
                    {
                        signal.Set();
                    }
                }, data);
            }

            // There is no timeout; an item still queued when Dispose closes the write thread runs
            // then and ends this wait with its disposing failure.
            signal.Wait();
            if (lastException != null)
            {
                throw new TargetInvocationException("failure sending data, see inner exception for details", lastException);
            }
        }

        /// <summary>
        /// Disposes all resources already used by the instance.
        /// </summary>        
        public void Dispose()
        {
            // This is an unlocked fast-path check; the flags are checked again under the lock, so
            // concurrent callers run the cleanup once only.
            if (! this.disposing && ! this.disposed)
            {
                lock (this.ThisLock)
                {
                    if (! this.disposed)
                    {
                        this.disposing = true;
                        try
                        {
                            // Cleanup failures are logged and not rethrown, so the instance is
                            // still marked disposed and Disposed is still raised.
                            this.Dispose(true);
                        }
                        catch(Exception x)
                        {
                            SyncLogger.LogException(x, String.Format("{0} dispose failure: {1}", this.GetType().Name, x.Message));
                        }
                        this.disposed = true;
                        this.disposing = false;

                        try
                        {
                            // The Disposed handlers run while ThisLock is still held; a handler
                            // that blocks on another thread needing this lock would deadlock.
                            this.Disposed.Raise(this, null);
                        }
                        catch(Exception x)
                        {
                            SyncLogger.LogException(x, String.Format("{0} dispose event failure: {1}", this.GetType().Name, x.Message));
                        }
                        this.Disposed = null;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the instance based on the specified physical configuration.
        /// </summary>
        /// <param name="configuration">the physical configuration.</param>
        public virtual void UpdateConfiguration(PhysicalConfiguration configuration)
        {
        }
        #endregion

        /// <summary>
        /// Indicates a human-readable representation of this instance.
        /// </summary>
        /// <returns>the name of the class instance.</returns>
        public override string ToString()
        {
            return GetType().Name;
        }

        /// <summary>
        /// Provides the logic to initialize the instance.
        /// </summary>
        protected virtual void InitializeComponent()
        {
            this.writeThread = new Consumer();
            this.readThread = new Consumer();
        }

        /// <summary>
        /// Provides the logic to clean up the instance resources.
        /// </summary>
        /// <param name="disposing">
        /// true to express that the method is invoked from the implementation of the 
        /// Dispose() method; otherwise; false.
        /// </param>        
        protected virtual void Dispose(bool disposing)
        {            
            // Closing the write thread runs its queued writes, which fail while disposing and so
            // release a waiting Send; aborting the read thread drops the reads not yet run.
            if (this.writeThread != null)
            {
                this.writeThread.Close();
            }

            if (this.readThread != null)
            {
                this.readThread.Abort();
            }

            if (this.rxBacklog != null)
            {
                this.rxBacklog.Clear();
            }
            // After this the backlog is null; OnProcessRxBacklog creates a new list, and RxBacklog
            // throws when it wraps null.
            this.rxBacklog = null;            

            this.Read = null;
            this.LogMessage = null;
            this.writeThread = null;
            this.readThread = null;
        }

        /// <summary>
        /// Attempts to process data read from the underlying transport channel.
        /// </summary>
        /// <param name="data">the data read.</param>
        /// <param name="state">a custom state object.</param>
        protected void ProcessData(byte[] data, object state)
        {
            this.ThrowIfDisposed();
            // Posting under ThisLock orders reads against writes and Dispose; the work itself runs
            // later on the read thread.
            lock (this.ThisLock)
            {
                // process data is an async operation: since this object is a mediator between physical and logical layers, 
                //                                     this method should not block since every logical entity bound to this 
                //                                     object may reenter this object at any time.
                this.readThread.Post(arg =>
                {
                    try
                    {
                        this.ThrowIfDisposed();
                        this.OnProcessData(arg.Item1, arg.Item2);
                    }
                    catch (Exception x)
                    {
                        SyncLogger.LogException(x, String.Format("{0} failure processing data: {1}", this.GetType().Name, x.Message));
                        this.RaiseLevel2Log(String.Format("{0} failure processing data: {1}", this.GetType().Name, x.Message));
                    }
                }, new Tuple<byte[], object>(data, state));                 
            }
        }

        /// <summary>
        /// Keeps the received data in the rx backlog, bounded by the backlog capacity.
        /// </summary>
        /// <param name="data">the data read.</param>
        /// <param name="state">a custom state object.</param>
        protected virtual void OnProcessRxBacklog(byte[] data, object state)
        {
            // Runs under rxBacklogLock via OnProcessData. Example: with a capacity of 50 and 50
            // entries, the 51st Add removes the oldest entry, leaving 50.
            int backlogCapacity = this.RxBacklogCapacity;
            List<Transmission> backlog = this.rxBacklog;

            if (backlog == null)
            {
                backlog = new List<Transmission>();
            }

            // A negative capacity is treated as zero, so nothing is retained.
            if (backlogCapacity < 0)            
            {
                backlogCapacity = 0;
            }                     

            // keep in backlog               
            backlog.Add(new Transmission() { Mode = TransmissionMode.Rx, Data = data });
            while (backlog.Count > backlogCapacity)            
            {
                backlog.RemoveAt(0);
            }
            this.rxBacklog = backlog;               
        }

        /// <summary>
        /// Processes all received data, eventually invoking the underlying event Read.
        /// </summary>
        /// <param name="data">the data read.</param>
        /// <param name="state">a custom state object.</param>
        protected virtual void OnProcessData(byte[] data, object state)
        {           
            lock (this.rxBacklogLock)            
            {                
                this.OnProcessRxBacklog(data, state);
            }           
                        
            // Handlers run on the read thread after the backlog update; their exceptions are
            // caught by the ProcessData wrapper and logged.
            if (this.Read != null)
            {
                this.Read(this, data);
            }
            else
            {
                SyncLogger.LogCategory(CategorySource.Physical, "data read but unobserved: count = {0}, physical = {1}", data.Length, this.ToString());
            }           
        }

        /// <summary>
        /// Raises the level2 log event.
        /// </summary>        
        protected virtual void RaiseLevel2Log(string msg)
        {
            if (this.LogMessage != null)
            {
                this.LogMessage(this, msg);
            }
        }

        /// <summary>
        /// Disposes the instance without blocking the caller thread.
        /// </summary>
        protected void DisposeAsync()
        {
            // Lets threads owned by this instance, such as listeners, request disposal without
            // running Dispose on themselves, since Dispose aborts those threads.
            ThreadPool.QueueUserWorkItem(unused =>
            {
                try
                {
                    this.Dispose();
                }
                catch (Exception x)
                {
                    SyncLogger.LogException(x, String.Format("{0} dispose failure: {1}", this.GetType().Name, x.Message));
                }
            });
        }
         
        /// <summary>
        /// Throws an ObjectDisposedException in case internal state shows that
        /// the instance is disposed already, otherwise does nothing.
        /// </summary>        
        [DebuggerHidden]
        protected void ThrowIfDisposed()
        {
            // The disposing flag is checked first, so a call made during cleanup gets
            // InvalidOperationException rather than ObjectDisposedException.
            if (this.disposing)
            {
                throw new InvalidOperationException("the instance is disposing");
            }

            if (this.disposed)
            {
                throw new ObjectDisposedException(this.GetType().Name, "the instance is disposed");
            }
        }         

        protected abstract void OnWrite(byte[] data);
    }
}
