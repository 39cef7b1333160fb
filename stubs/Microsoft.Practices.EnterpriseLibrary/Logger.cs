// Stands in for Enterprise Library 5.0 Logging's Logger facade and LogWriter: an entry passes the configured
// log-enabled, priority and category filters, then goes to the listeners of its category sources (or of the
// unprocessed-category source) and of the all-events source, each listener once.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public static class Logger
    {
        public static LogWriter Writer
        {
            get { return EnterpriseLibraryContainer.Current.GetInstance<LogWriter>(); }
        }

        public static void Write(object message, string category)
        {
            var entry = new LogEntry { Message = message?.ToString() };
            entry.Categories.Add(category);
            Writer.Write(entry);
        }
    }

    public class LogWriter
    {
        readonly LoggingSettings settings;

        internal LogWriter(LoggingSettings settings) { this.settings = settings; }

        public void Write(LogEntry log)
        {
            var s = settings;
            if (log.Categories.Count == 0)
                log.Categories.Add(s.DefaultCategory);
            if (!s.Enabled || !s.PassesPriority(log.Priority) || !s.PassesCategories(log.Categories))
                return;

            var sources = new List<LogSource>();
            var unmatched = false;
            foreach (var category in log.Categories)
            {
                if (category != null && s.Sources.TryGetValue(category, out var source))
                    sources.Add(source);
                else
                    unmatched = true;
            }
            if (unmatched)
                sources.Add(s.Unprocessed);
            sources.Add(s.AllEvents);

            var written = new HashSet<TraceListener>();
            foreach (var source in sources)
            {
                if (((int)source.Level & (int)log.Severity) == 0)
                    continue;
                foreach (var name in source.Listeners)
                {
                    if (!s.Listeners.TryGetValue(name, out var listener) || !written.Add(listener))
                        continue;
                    try
                    {
                        Send(listener, source.Name, log);
                    }
                    catch (Exception ex)
                    {
                        ReportError(name, ex);
                    }
                }
            }
        }

        static void Send(TraceListener listener, string sourceName, LogEntry log)
        {
            var cache = new TraceEventCache();
            if (listener.Filter != null && !listener.Filter.ShouldTrace(cache, sourceName, log.Severity, log.EventId, null, null, log, null))
                return;
            lock (listener)
            {
                listener.TraceData(cache, sourceName, log.Severity, log.EventId, log);
                listener.Flush();
            }
        }

        /// <summary>A failing listener is reported to the errors special source; logging never throws.</summary>
        void ReportError(string listenerName, Exception ex)
        {
            var entry = new LogEntry { Message = "Failure writing to listener '" + listenerName + "': " + ex, Severity = TraceEventType.Error };
            System.Diagnostics.Trace.WriteLine(entry.Message);
            foreach (var name in settings.Errors.Listeners)
            {
                if (name == listenerName || !settings.Listeners.TryGetValue(name, out var listener))
                    continue;
                try { Send(listener, settings.Errors.Name, entry); }
                catch (Exception) { }
            }
        }
    }
}
