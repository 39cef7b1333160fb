/*
 * Keeps process-wide static counters for frames sent and received, CRC errors, watchdog timeouts
 * and timestamped communication reboots, and builds a text report from them. The counters are
 * never reset. The start time is only set when ApplicationStarted is called, so the report's
 * duration is measured from the most recent call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cynerix.iM2.Hardware.Anybus.Communication;

namespace Cynerix.iM2.Hardware.Anybus.Utils
{
    using static CommunicationLifetimeManager;

    internal static class AnybusAnalytics
    {
        /// <summary>
        /// Unsigned counters; in C#'s default unchecked context they wrap to zero after 4294967295.
        /// </summary>
        private static uint _amountOfFramesSend;
        private static uint _amountOfFramesReceived;
        private static uint _amountOfCrcErrors;
        private static uint _amountOfWatchdogTimeouts;
        /// <summary>
        /// Holds DateTime.MinValue until ApplicationStarted runs, so an earlier report shows a very
        /// long duration.
        /// </summary>
        private static DateTime _startDate;
        private static List<RebootAction> _communicationReboots;

        static AnybusAnalytics()
        {
            _communicationReboots = new List<RebootAction>();
        }

        public static void ApplicationStarted()
        {
            _startDate = DateTime.Now;
        }

        public static void FrameSend()
        {
            _amountOfFramesSend++;
        }

        public static void FrameReceived()
        {
            _amountOfFramesReceived++;
        }

        public static void CrcError()
        {
            _amountOfCrcErrors++;
        }

        public static void WatchdogTimeout()
        {
            _amountOfWatchdogTimeouts++;
        }

        public static void CommunicationReboot(RebootReason reason)
        {
            // Each reboot is timestamped when it is recorded, not when the report is built.
            _communicationReboots.Add(new RebootAction(reason));
        }

        public static string GetReport()
        {
            var sb = new StringBuilder();

            // The leading empty line makes the report start on its own line within the log entry.
            sb.AppendLine(string.Empty);
            sb.AppendLine("Anybus analytics");
            sb.AppendLine("----------------");
            sb.AppendLine($"Started: {_startDate}");
            // Duration is computed at report time, so each call shows a longer span.
            sb.AppendLine($"Duration: {DateTime.Now - _startDate}");
            sb.AppendLine($"Frames send to module: {_amountOfFramesSend}");
            sb.AppendLine($"Frames received from module: {_amountOfFramesReceived}");
            sb.AppendLine($"Watchdog timeouts: {_amountOfWatchdogTimeouts}");
            sb.AppendLine($"Crc errors: {_amountOfCrcErrors}");
            sb.AppendLine($"Communication reboots: {_communicationReboots.Count}");

            if (_communicationReboots.Any())
            {
                // Lists each reboot, oldest first, indented under the count.
                _communicationReboots.ForEach(cr => sb.AppendLine($"      - {cr.Timestamp}: {cr.Reason}"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Pairs a reboot reason with the local time at which it was recorded.
        /// </summary>
        private struct RebootAction
        {
            public RebootAction(RebootReason reason)
            {
                Reason = reason;
                Timestamp = DateTime.Now;
            }

            public DateTime Timestamp { get; }
            public RebootReason Reason { get; }
        }
    }
}
