/*
 * Routes wireless log output to one of two back ends: once AttachListener has run, messages go to
 * the "Wireless" and "WirelessTimeSync" TraceSources, and before that to SyncLogger under matching
 * categories. Nothing in this class clears the switch, so after the first attach SyncLogger
 * receives no further wireless entries.
 */
using System;
using System.Diagnostics;
using Cynerix.iM2.Logging;

namespace Cynerix.iM2.Wireless.Common
{
    public static class WirelessLogger
    {
        /// <summary>
        /// Both sources pass every level, leaving any filtering to the attached listeners.
        /// </summary>
        static TraceSource WirelessTraceSource = new TraceSource("Wireless", SourceLevels.All);
        static TraceSource WirelessTimeSyncSource = new TraceSource("WirelessTimeSync", SourceLevels.All);

        public static bool LogUsingTraceSources { get; private set; }

        #region ============================== function ==============================

        /// <summary>
        /// The same listener is added to both sources, so it receives general and time-sync output
        /// alike.
        /// </summary>
        public static void AttachListener(TraceListener listenerToAttach)
        {
            LogUsingTraceSources = true;

            // Only wireless information will be added here, therefore we don't filter on source name.
            WirelessTraceSource.Listeners.Add(listenerToAttach);

            // Also attach for Time Sync Source
            WirelessTimeSyncSource.Listeners.Add(listenerToAttach);
        }

        public static void LogMessage(string message)
        {
            if (LogUsingTraceSources)
            {
                WirelessTraceSource.TraceInformation(message);
            }
            else
            {
                SyncLogger.WriteLogEntry(message, "Wireless", TraceEventType.Information, PriorityFilter.General | PriorityFilter.TuningSystem | PriorityFilter.Debug); 
            }
        }

        /// <summary>
        /// Per-sample output is written at Verbose level on either back end.
        /// </summary>
        public static void LogSample(string message)
        {
            if (LogUsingTraceSources)
            {
            WirelessTraceSource.TraceEvent(TraceEventType.Verbose, 0, message);
            }
            else
            {
                SyncLogger.WriteLogEntry(message, "Wireless", TraceEventType.Verbose, PriorityFilter.General | PriorityFilter.TuningSystem | PriorityFilter.Debug);
            }
        }

            /// <summary>
            /// The trace source gets the full ex.ToString() at Error level; the SyncLogger path
            /// passes the exception together with its message.
            /// </summary>
            public static void LogException(Exception ex)
            {
                if (LogUsingTraceSources)
                {
                    WirelessTraceSource.TraceEvent(TraceEventType.Error, 0, ex.ToString());
                }
                else
                {
                    SyncLogger.LogException(ex, ex.Message, true);
                }
            }

        /// <summary>
        /// Time-sync lines are Verbose on the trace source but Information in SyncLogger.
        /// </summary>
        public static void LogWirelessTimeSyncInfo(string message)
        {
            if (LogUsingTraceSources)
            {
            WirelessTimeSyncSource.TraceEvent(TraceEventType.Verbose, 0, message);
            }
            else
            {
                SyncLogger.WriteLogEntry(message, "WirelessTimeSync", TraceEventType.Information, PriorityFilter.General | PriorityFilter.TuningSystem | PriorityFilter.Debug);
            }
        }

        #endregion ============================== function ==============================
    }
}
