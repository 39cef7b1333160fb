/*
 * Wraps a service object behind an abstract, interceptable, disposable base, and can take charge
 * of that object's lifetime. Derived adapters pass the service and an ownership flag to the
 * constructor. When the flag is set, Dispose locks the instance and closes the service as a WCF
 * communication object. If Close throws, it falls back to Abort, then disposes the service if it
 * is IDisposable, logging Abort and Dispose failures instead of rethrowing. The reference is
 * cleared in either case, so a second Dispose call does nothing.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Cynerix.MultilabGlobal.Service.General.Aspects;
using Cynerix.MultilabGlobal.Service.General.Aspects.Interception;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.General.Adapters
{
    [Interceptable( typeof( InterceptionConfigurator ) )]
    public abstract class ServiceAdapter : ContextBoundObject, IDisposable
    {
        #region Variables
        /// <summary>
        /// Derived adapters read this directly; it is null once Dispose has run.
        /// </summary>
        [CLSCompliant(false)]
        protected object _service;
        /// <summary>
        /// When false, Dispose only drops the reference and leaves closing the service to its
        /// owner.
        /// </summary>
        private bool _controlServiceLifetime;
        #endregion

        #region Constructor(s)
        protected ServiceAdapter( object service, bool controlServiceLifetime )
        {
            _service = service;
            _controlServiceLifetime = controlServiceLifetime;
        }
        #endregion

        #region IDisposable Members
        public virtual void Dispose()
        {
            lock ( this )
            {
                if ( _service != null )
                {
                    if ( _controlServiceLifetime )
                    {
                        ICommunicationObject co = _service as ICommunicationObject;

                        if ( co != null )
                        {
                            try
                            {
                                // A faulted channel skips Close, which a faulted WCF object would
                                // reject.
                                if ( co.State != CommunicationState.Faulted )
                                {
                                    co.Close();
                                }
                            }
                            catch
                            {
                                // Close errors are swallowed and fall back to Abort; only a
                                // failure of Abort itself is logged.
                                try
                                {
                                    co.Abort();
                                }
                                catch ( System.Exception ex )
                                {
                                    MlgLogger.Instance.WriteLogEntryAssync( ex, " Dispose() ", System.Diagnostics.TraceEventType.Error, PriorityFilter.StandardCritical );
                                }
                            }

                            co = null;
                        }

                        IDisposable diSvc = _service as IDisposable;

                        if ( diSvc != null )
                        {
                            try
                            {
                                diSvc.Dispose();
                            }
                            catch ( System.Exception ex )
                            {
                                MlgLogger.Instance.WriteLogEntryAssync( ex, " Dispose() ", System.Diagnostics.TraceEventType.Error, PriorityFilter.StandardCritical );
                            }

                            diSvc = null;
                        }
                    }

                    _service = null;
                }
            }
        }
        #endregion
    }
}
