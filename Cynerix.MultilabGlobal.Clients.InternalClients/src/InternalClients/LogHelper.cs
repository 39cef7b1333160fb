/*
 * Sends client log messages to the shared MlgLogger under the Clients category, and also writes
 * the exception itself to the SoftwareFaults category when both priority and event type are severe
 * enough.
 */
using System.Diagnostics;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    internal static class LogHelper
    {
        internal static void Log(string message, TraceEventType eventType, PriorityFilter priority = PriorityFilter.Low)
        {
            MlgLogger.Instance.WriteLogEntryAssync(message, CategorySource.Clients, eventType, priority);
        }

        internal static void LogException(System.Exception exception, string message, TraceEventType eventType, PriorityFilter priority = PriorityFilter.High)
        {
            MlgLogger.Instance.WriteLogEntryAssync(message, CategorySource.Clients, eventType, priority);
            // The exception details are written only for All or Fatal priority with an Error or
            // Critical event; with the default High priority, only the message is logged.
            if ((priority == PriorityFilter.All || priority == PriorityFilter.Fatal) &&
                ( eventType == TraceEventType.Error || eventType == TraceEventType.Critical))
            {
                MlgLogger.Instance.WriteLogEntryAssync(exception, message, CategorySource.SoftwareFaults, eventType, priority);
            }
        }
    }
}
