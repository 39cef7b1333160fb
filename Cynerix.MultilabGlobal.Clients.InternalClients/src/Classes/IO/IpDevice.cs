/*
 * Base for the IP classes: gives them a lazily created lock, a Dispose that runs a subclass's
 * Dispose(bool) only once and under that lock, a check that throws after disposal, and a Try
 * helper that logs failures. The finalizer goes through the same Dispose, so subclass cleanup runs
 * either from an explicit Dispose or from the finalizer.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Cynerix.iM2.Logging;
using LogHelper = Cynerix.MultilabGlobal.Clients.InternalClients.LogHelper;

namespace Cynerix.MultilabGlobal.Clients.Classes.IO
{
    public abstract class IpDevice:IDisposable
    {
        private object _thisLock;
        private volatile bool _disposed;
        protected IpDevice()
        {
        }

        ~IpDevice()
        {
            try
            {
                // Calls the public Dispose, so Dispose(true) runs on the finalizer thread as well;
                // exceptions are logged so they cannot escape the finalizer.
                Dispose();
            }
            catch (Exception e)
            {
                LogHelper.LogException(e, "failure disposing IP device", TraceEventType.Error, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
            }
        }

        [DebuggerHidden]
        protected virtual void CheckInvariant()
        {
            if (_disposed)
                throw new ObjectDisposedException(ToString());
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            lock (ThisLock)
            {
                // Checked again inside the lock because two threads can both pass the first check.
                if (_disposed)
                    return;
                try
                {
                    Dispose(true);
                }
                finally
                {
                    // Marked disposed even when Dispose(bool) throws, so cleanup is never
                    // attempted twice; the exception still reaches the caller.
                    _disposed = true;
                }
            }
            // Drops the lock object after disposal; a later read of ThisLock installs a new
            // object.
            Interlocked.Exchange(ref _thisLock, null);
        }

        public bool IsDisposed
        {
            get { return _disposed; }
        }

        public object ThisLock
        {
            get
            {
                // Only the first caller's object is installed, so concurrent first calls all get
                // the same lock; the objects made by later calls are discarded.
                Interlocked.CompareExchange(ref _thisLock, new object(), null);
                return _thisLock;
            }
        }

        /// <summary>
        /// Returns true when the action ran without throwing, and false after logging the exception
        /// as a warning.
        /// </summary>
        protected static bool Try(Action action, string description)
        {
            return new Func<bool> ( () => {
                try
                {
                    action();
                    return true;
                }
                catch (Exception e)
                {
                    LogHelper.LogException(e,
                                           "failure trying action: " + description, TraceEventType.Warning, PriorityFilter.PBDaemon | PriorityFilter.Logging | PriorityFilter.Hardware);
                    return false;
                }
            } )();
        }
    }
}
