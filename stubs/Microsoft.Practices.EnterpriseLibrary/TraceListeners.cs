// Stands in for Enterprise Library 5.0 Logging's trace listeners (CustomTraceListener, FlatFileTraceListener,
// FormattedEventLogTraceListener) and its text formatter (ILogFormatter, TextFormatter with template tokens).
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Formatters
{
    public interface ILogFormatter
    {
        string Format(LogEntry log);
    }

    public class TextFormatter : ILogFormatter
    {
        internal static readonly TextFormatter Default = new TextFormatter(
            "Timestamp: {timestamp}{newline}Message: {message}{newline}Category: {category}{newline}Priority: {priority}{newline}" +
            "EventId: {eventid}{newline}Severity: {severity}{newline}Title:{title}{newline}Machine: {machine}{newline}Win32 ThreadId:{win32ThreadId}");
        static readonly Regex Token = new Regex(@"\{(\w+)(?:\(([^)]*)\))?\}");
        readonly string template;

        public TextFormatter(string template) { this.template = template ?? Default.template; }

        public string Format(LogEntry log)
        {
            return Token.Replace(template, m => Value(log, m.Groups[1].Value.ToLowerInvariant(), m.Groups[2].Value) ?? m.Value);
        }

        static string Value(LogEntry log, string token, string argument)
        {
            switch (token)
            {
                case "timestamp":
                    var local = argument.StartsWith("local", StringComparison.Ordinal);
                    var format = local ? argument.Substring(5).TrimStart(':') : argument;
                    var time = local ? log.TimeStamp.ToLocalTime() : log.TimeStamp;
                    return format.Length > 0 ? time.ToString(format, CultureInfo.CurrentCulture) : time.ToString(CultureInfo.CurrentCulture);
                case "message": return log.Message;
                case "category": return string.Join(", ", log.Categories);
                case "priority": return log.Priority.ToString(CultureInfo.InvariantCulture);
                case "eventid": return log.EventId.ToString(CultureInfo.InvariantCulture);
                case "severity": return log.Severity.ToString();
                case "title": return log.Title;
                case "machine": return log.MachineName;
                case "win32threadid": return log.Win32ThreadId;
                case "newline": return Environment.NewLine;
                case "tab": return "\t";
                // An unknown token stays in the text as written. Enterprise Library's
                // TextFormatter also fills tokens such as processId, appDomain or property(...),
                // which are left as written here.
                default: return null;
            }
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

    public abstract class CustomTraceListener : TraceListener
    {
        public ILogFormatter Formatter { get; set; }

        /// <summary>A LogEntry goes through the formatter when one is configured, anything else through ToString.</summary>
        protected string FormatData(object data)
        {
            return data is LogEntry entry && Formatter != null ? Formatter.Format(entry) : data?.ToString();
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            WriteLine(FormatData(data));
        }
    }

    /// <summary>Appends each entry to a text file; a relative path is taken from the application folder.</summary>
    public class FlatFileTraceListener : CustomTraceListener
    {
        readonly string path;

        public FlatFileTraceListener(string fileName)
        {
            path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        /// <summary>
        /// Entries are appended with no header or footer lines here. Enterprise Library's
        /// FlatFileTraceListener writes a header and a footer around each entry.
        /// </summary>
        public override void Write(string message)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, message);
        }

        public override void WriteLine(string message)
        {
            Write(message + Environment.NewLine);
        }
    }

    /// <summary>Writes each entry to the Windows event log (under Mono: its configured event log store).</summary>
    public class FormattedEventLogTraceListener : CustomTraceListener
    {
        public string Source { get; set; } = "Enterprise Library Logging";
        public string Log { get; set; } = "";

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            var type = eventType <= TraceEventType.Error ? EventLogEntryType.Error
                : eventType == TraceEventType.Warning ? EventLogEntryType.Warning : EventLogEntryType.Information;
            Write(FormatData(data), type, id);
        }

        public override void Write(string message) { Write(message, EventLogEntryType.Information, 0); }

        public override void WriteLine(string message) { Write(message); }

        void Write(string message, EventLogEntryType type, int id)
        {
            if (!EventLog.SourceExists(Source))
                EventLog.CreateEventSource(Source, Log);
            EventLog.WriteEntry(Source, message, type, id);
        }
    }
}
