/*
 * Writes wireless connection diagnostics synchronously to dedicated log categories, gated by the
 * LogWirelessConnections preview feature. Exceptions reach the general exception log regardless;
 * the gate only controls the extra entry in the wireless category. Scoreboard and Qube ping
 * failures share one formatter that writes to a separate ping category at Information level.
 */
using System.Diagnostics;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Clients.InternalClients.Scoreboards;
using Cynerix.MultilabGlobal.Service.General.PreviewFeatures;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    public static class WirelessConnectionLogger
    {
        private const string CategoryDefault = "WirelessConnections";
        private const string CategoryPing = "WirelessConnectionsPing";
 
        public static void LogMessage(string message, TraceEventType traceEventType)
        {
            if (!PreviewFeatureManager.IsFeatureEnabled(Features.LogWirelessConnections))
            {
                return;
            }

            SyncLogger.WriteLogEntry(message, CategoryDefault, traceEventType, PriorityFilter.All);
        }

        public static void LogException(System.Exception e, string message)
        {
            // Runs before the feature check, so the exception is recorded even when wireless
            // logging is off.
            SyncLogger.LogException(e, message, false);

            if (!PreviewFeatureManager.IsFeatureEnabled(Features.LogWirelessConnections))
            {
                return;
            }

            SyncLogger.WriteLogEntry(e, message, CategoryDefault, TraceEventType.Error, PriorityFilter.All, false, true);
        }

        public static void LogScoreboardPingFailed(byte panId, byte requestedPlace, string identifier)
        {
            if (!PreviewFeatureManager.IsFeatureEnabled(Features.LogWirelessConnections))
            {
                return;
            }

            LogPingFailed(panId, requestedPlace, identifier, "Scoreboard");
        }

        public static void LogQubePingFailed(int panId, byte requestedPlace, uint macAddress)
        {
            if (!PreviewFeatureManager.IsFeatureEnabled(Features.LogWirelessConnections))
            {
                return;
            }

            // The MAC address is formatted as uppercase hexadecimal with at least two digits.
            LogPingFailed(panId, requestedPlace, $"{macAddress:X2}", "Qube");
        }

        /// <summary>
        /// Has no feature check of its own; both public callers check the feature before calling
        /// it.
        /// </summary>
        private static void LogPingFailed(int panId, byte requestedPlace, string identifier, string deviceType)
        {
            // The PAN id is followed directly by the character for the requested place, then the
            // identifier and device type, separated by spaces.
            SyncLogger.WriteLogEntry(
                $"{panId}{PanIdSubIdentifierHelper.ToCharacter(requestedPlace)} {identifier} {deviceType}",
                CategoryPing, TraceEventType.Information,
                PriorityFilter.All);
        }
    }
}
