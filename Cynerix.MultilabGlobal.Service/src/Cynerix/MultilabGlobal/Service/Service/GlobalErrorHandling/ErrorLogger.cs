namespace Cynerix.MultilabGlobal.Service.Service.GlobalErrorHandling
{
    using System;
    using System.Diagnostics;

    using Cynerix.iM2.Logging;
    using Cynerix.MultilabGlobal.Service.General.Fault;

    /// <summary>
    ///     The error observer of the WCF services: logs every error an operation ends with.
    /// </summary>
    public class ErrorLogger : IErrorObserver
    {
        public void HandleError(Exception error)
        {
            MlgLogger.Instance.WriteLogEntryAssync(error, "WCF operation failed", CategorySource.WCF, TraceEventType.Error, PriorityFilter.High, true);
        }
    }
}
