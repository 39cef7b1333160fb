/*
 * Sends library log messages through one static logger instance. A null instance silences all
 * output, because every call uses null-conditional dispatch.
 */
using System;

namespace Cynerix.iM2.Hardware.Anybus.Utils
{
    internal static class AnybusLogger
    {
        /// <summary>
        /// Only one instance exists per process, and each AssignInstance call overwrites it.
        /// </summary>
        private static IAnybusLogger _loggingInstance;

        public static void AssignInstance(IAnybusLogger instance)
        {
            _loggingInstance = instance;
        }

        public static void Trace(string format, params object[] args)
        {
            // Trace passes its format and arguments through as given, so callers must escape any
            // literal braces themselves.
            _loggingInstance?.Trace(format, args);
        }

        public static void Info(string message)
        {
            // Interpolated messages may contain braces, so AsFormat escapes them before the
            // message reaches a formatter.
            _loggingInstance?.Info(AsFormat(message));
        }

        public static void Warning(string message)
        {
            _loggingInstance?.Warning(AsFormat(message));
        }

        public static void Exception(Exception exception, string message)
        {
            _loggingInstance?.Exception(exception, AsFormat(message));
        }

        /// <summary>
        /// A plain message as a format string with no arguments: its braces are escaped.
        /// </summary>
        private static string AsFormat(string message) => message?.Replace("{", "{{").Replace("}", "}}");
    }
}
