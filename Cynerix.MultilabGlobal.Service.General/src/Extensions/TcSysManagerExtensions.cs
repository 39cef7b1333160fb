/*
 * Restarts TwinCAT through the system manager and blocks the calling thread until it reports
 * started, logging progress along the way.
 */
using System;
using System.Threading;
using TCatSysManagerTypeLib;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.Extensions;

namespace Cynerix.MultilabGlobal.Service.General.Extensions
{
    public static class TcSysManagerExtensions
    {
        public static void SafeStartRestartTwinCAT(this TcSysManager tsm)
        {
            if (tsm.IsTwinCATStarted())
                MlgLogger.Instance.WriteLogEntryAssync("Restarting TwinCAT", CategorySource.VictronLight, System.Diagnostics.TraceEventType.Information, PriorityFilter.LeastImportant);

            // The restart is requested whether or not TwinCAT was already running. Only the log
            // entry depends on that check.
            tsm.StartRestartTwinCAT();

            // Waits three seconds before the first poll.
            Thread.Sleep(TimeSpan.FromSeconds(3));

            const int retries = 20;

            // Polls once a second. If the check still fails when i reaches 20, it throws, which is
            // after the 3-second wait plus 20 one-second sleeps. The seconds shown in the log
            // count loop passes and leave out the first three seconds.
            for (int i = 0; !tsm.IsTwinCATStarted(); ++i)
            {
                if (i == retries) throw new InvalidOperationException("TwinCAT didn't respond after restarting");
                MlgLogger.Instance.WriteLogEntryAssync($"Waiting for TwinCAT to start ({i} seconds)", CategorySource.VictronLight, System.Diagnostics.TraceEventType.Information, PriorityFilter.LeastImportant);
                Thread.Sleep(TimeSpan.FromSeconds(1));
            }
        }
    }
}
