using System;
using System.Diagnostics;

namespace Cynerix.Core.Threading;

/// <summary>
/// Trace source of the threading library; filtering is left to the configured listeners.
/// </summary>
internal static class Log
{
    static Log()
    {
        Current = new TraceSource("Core.Threading", SourceLevels.All);
    }

    internal static TraceSource Current { get; }

    public static void Critical(string message) => Current.TraceEvent(TraceEventType.Critical, 0, message);

    public static void Critical(Exception exception, string message) =>
        Current.TraceEvent(TraceEventType.Critical, 0, message + Environment.NewLine + exception);

    public static void Critical(Exception exception, string format, params object[] args) =>
        Critical(exception, string.Format(format, args));
}
