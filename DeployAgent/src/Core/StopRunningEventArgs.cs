/*
 * Event data for StopRunning: holds the exception that ended a run, or null after success, in
 * which case HasError is false.
 */
using System;

namespace DeployAgent.Core
{
    public class StopRunningEventArgs : EventArgs
    {
        Exception _exception;
        public StopRunningEventArgs(Exception error)
        {
            _exception = error;
        }

        public Exception Error
        {
            get { return _exception; }
        }

        public bool HasError
        {
            get { return _exception != null; }
        }
    }
}
