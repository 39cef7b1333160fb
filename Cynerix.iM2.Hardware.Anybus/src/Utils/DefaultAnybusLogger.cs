/*
 * Adapts the library's logger interface to the shared SyncLogger. Each message is formatted first,
 * then written as an exception entry or as an "Anybus" entry.
 */
using System;
using System.Diagnostics;
using Cynerix.iM2.Logging;

namespace Cynerix.iM2.Hardware.Anybus.Utils
{
    internal class DefaultAnybusLogger : IAnybusLogger
    {
        /// <summary>
        /// The message is formatted with its arguments before logging; the third argument is passed
        /// as given.
        /// </summary>
        public void Exception(Exception exception, string messageFormat, params object[] args)
        {
            SyncLogger.LogException(
                exception,
                string.Format(messageFormat, args),
                true);
        }

        /// <summary>
        /// Unescaped braces in messageFormat that do not match the arguments make string.Format
        /// throw FormatException.
        /// </summary>
        public void Info(string messageFormat, params object[] args)
        {
            SyncLogger.WriteLogEntry(
                string.Format(messageFormat, args),
                "Anybus",
                TraceEventType.Information,
                (PriorityFilter)51);
        }

        /// <summary>
        /// Trace entries are written exactly like Info entries, with the Information event type and
        /// the same priority value.
        /// </summary>
        public void Trace(string messageFormat, params object[] args)
        {
            SyncLogger.WriteLogEntry(
                    string.Format(messageFormat, args),
                    "Anybus",
                    TraceEventType.Information,
                    (PriorityFilter)51);
        }

        public void Warning(string messageFormat, params object[] args)
        {
            // Differs from Info only in using the Warning event type.
            SyncLogger.WriteLogEntry(
                    string.Format(messageFormat, args),
                    "Anybus",
                    TraceEventType.Warning,
                    (PriorityFilter)51);
        }
    }
}
