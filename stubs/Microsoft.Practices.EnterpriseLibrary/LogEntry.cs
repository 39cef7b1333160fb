// Stands in for Enterprise Library 5.0 Logging's LogEntry: the message, severity, priority and categories of
// one entry as it travels to the trace listeners.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogEntry
    {
        public string Message { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public TraceEventType Severity { get; set; } = TraceEventType.Information;
        /// <summary>-1 (unset) passes every priority filter.</summary>
        public int Priority { get; set; } = -1;
        public int EventId { get; set; }
        public ICollection<string> Categories { get; set; } = new List<string>();
        public IDictionary<string, object> ExtendedProperties { get; set; } = new Dictionary<string, object>();
        public DateTime TimeStamp { get; set; } = DateTime.UtcNow;
        public string MachineName { get; set; } = Environment.MachineName;
        public string Win32ThreadId { get; set; }

        public override string ToString()
        {
            return TextFormatter.Default.Format(this);
        }
    }
}
