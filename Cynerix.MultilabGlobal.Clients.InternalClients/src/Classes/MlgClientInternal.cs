/*
 * Base class for internal clients: adds IDisposable on top of MlgClientBase with a disposed flag.
 * Subclasses put their cleanup in Dispose(bool). The finalizer logs the collected type's name and
 * calls Dispose(false).
 */
using Cynerix.MultilabGlobal.Clients.Classes.Base;
using Cynerix.MultilabGlobal.Clients.Interfaces;
using Cynerix.iM2.Logging;
using System;
using System.Diagnostics;

namespace Cynerix.MultilabGlobal.Clients.Classes
{
    /// <summary>
    /// Basis-Klasse für interne Clients
    /// </summary>
    public abstract class MlgClientInternal : MlgClientBase, IMlgClientInternal, IDisposable
    {
        private bool disposed = false;
        
        public virtual void Dispose()
        {
            
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes later calls no-ops in this class; overrides keep their own flags.
            if (!disposed)
            {
                disposed = true;
            }
        }


        ~MlgClientInternal()
        {
            
            // Runs on the finalizer thread for each instance that is collected, writing the
            // concrete type's name to the log.
            MlgLogger.Instance.WriteLogEntryAssync(
                    "Internal client scheduled for garbage collection: " + GetType().Name,
                    CategorySource.TCPIP, TraceEventType.Information,
                    PriorityFilter.TCPIP
                        | PriorityFilter.TechnicalService);
            Dispose(false);
        }
    }
}
