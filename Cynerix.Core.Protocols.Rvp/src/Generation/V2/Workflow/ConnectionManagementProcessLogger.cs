/*
 * Adapts workflow logging callbacks onto an IRvpLogger with a "ConnectionManagement" prefix: state
 * transitions are written at Verbose as "previous -> next" state names, and exceptions at Critical
 * with their full text.
 */
using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow
{
    internal class ConnectionManagementProcessLogger : IWorkflowLogger
    {
        private readonly IRvpLogger _internalLogger;

        public ConnectionManagementProcessLogger(IRvpLogger internalLogger)
        {
            _internalLogger = internalLogger;
        }

        public void LogProcessEvent(IEvent evnt)
        {
        }

        public void LogStateTransition(IStateMachine stateMachine, IState previousState, IState nextState)
        {
            // Both states must be non-null, because their Name is read directly.
            _internalLogger.LogData(System.Diagnostics.TraceEventType.Verbose, "ConnectionManagement: " + previousState.Name + " -> " + nextState.Name);
        }

        public void LogException(System.Exception exception)
        {
            _internalLogger.LogData(System.Diagnostics.TraceEventType.Critical, $"ConnectionManagement error: {exception}");
        }
    }
}
