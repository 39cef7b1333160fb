using System.Diagnostics;

namespace Cynerix.Core.Protocols.Rvp
{
    public interface IRvpLogger
    {
        /// <summary>
        /// Severity uses TraceEventType from System.Diagnostics.
        /// </summary>
        void LogData(TraceEventType eventType, string message);
    }
}
