/*
 * Measures the time between construction and Dispose, as around a using block, and logs the
 * duration with its start and end clock times through SyncLogger at Low priority.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Diagnostics;

#endregion Using Directives

namespace Cynerix.iM2.Logging
{
    public class ExecutionLogger : IDisposable
    {
        private readonly string _description;
        private readonly CategorySource _categorySource;
        private DateTime _start;
        private DateTime _end;
        private readonly TraceEventType _traceEventType;

        /// <summary>
        /// The defaults give category General and Information severity.
        /// </summary>
        public ExecutionLogger(string description, CategorySource categorySource = CategorySource.General)
            : this(description, categorySource, TraceEventType.Information)
        {
            _description = description ?? "<NO DESC>";
            _categorySource = categorySource;
            _start = DateTime.Now;
        }

        public ExecutionLogger(string description, CategorySource categorySource, TraceEventType traceEventType)
        {
            _description = description ?? "<NO DESC>";
            _categorySource = categorySource;
            _start = DateTime.Now;
            _traceEventType = traceEventType;
        }

        public void Dispose()
        {
            _end = DateTime.Now;
            var duration = _end - _start;
            // Placeholders are filled out of order; a 2.5 s span starting at 14:03:07:1234 yields
            // "Duration = 2.500 (Start 14:03:07:1234 - End 14:03:09:6234) ; Description = ...".
            SyncLogger.WriteLogEntry(string.Format(CultureInfo.InvariantCulture, "Duration = {0} (Start {2} - End {3}) ; Description = {1}", duration.TotalSeconds.ToString("0.000"), _description, _start.ToString("HH:mm:ss:ffff"), _end.ToString("HH:mm:ss:ffff")), _categorySource, _traceEventType, PriorityFilter.Low);
        }
    }
}
