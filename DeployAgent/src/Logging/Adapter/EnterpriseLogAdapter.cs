/*
 * Logger that sends messages to an Enterprise Library LogWriter taken from
 * EnterpriseLibraryContainer. The writer is created lazily on first use; if creation fails, a
 * failure flag is set, a single popup reports it, and from then on DoLog returns at once. Each
 * message is echoed to Debug output and wrapped in a LogEntry in category Deploy with translated
 * severity and priority; errors while writing go only to Debug output and are never thrown.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

using Cynerix.MultilabGlobal.CustomCollections;
using DeployAgent.View;
using Cynerix.MultilabGlobal.Service.General.Dialogs;
using System.Diagnostics.CodeAnalysis;

namespace DeployAgent.Logging.Adapter
{
    public class EnterpriseLogAdapter : Logger
    {
        private LogWriter _writer;
        public EnterpriseLogAdapter() : base()
        {
        }

        /// <summary>
        /// TranslatePriority casts these values to int for LogEntry.Priority, so Critical is sent
        /// as 1 and Low as 76.
        /// </summary>
        [Serializable]
        protected internal enum PriorityFilter
        {
            None = 0,
            Critical = 1,
            High = 26,
            Medium = 51,
            Low = 76
        }

        /// <summary>
        /// Set only when writer creation fails and never reset; volatile so every thread sees it
        /// without locking.
        /// </summary>
        private volatile bool _failure;
        protected LogWriter Writer
        {
            // Returns null after a failure; otherwise it caches the first created writer in
            // _writer, and copying the field to a local means it is read once per call.
            get
            {
                if (_failure)
                    return null;

                var w = _writer;
                if (w == null)
                {
                    return _writer = CreateLogWriter();
                }
                else
                    return w;
            }
        }
        protected virtual LogWriter CreateLogWriter()
        {
            try
            {
                return EnterpriseLibraryContainer.Current.GetInstance<LogWriter>();
            }
            catch (Exception exception)
            {
                // The check limits the popup to the first failure.
                if (!_failure)
                {
                    _failure = true;
                    Prompt.Popup("failure creating logger: " + exception.Message, "Logging failure", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                return null;
            }
        }

        protected override void DoLog(string message, Priority priority, Severity severity)
        {
            if (_failure)
                return;

            // Debug output receives every message, even if building or writing the entry below
            // fails.
            System.Diagnostics.Debug.WriteLine(message);
            try
            {
                SerializableDictionary<string, Object> extendedProperty = new SerializableDictionary<string, Object>();

                // Crée un événement avec un thread correct
                LogEntry logEvent = new LogEntry()
                {
                    Win32ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId.ToString(),
                    Title = "Deploy Agent logging",
                    EventId = 55555,
                    Message = message,
                    Severity = TranslateTraceEventType(severity),
                    Priority = (int)TranslatePriority(priority),
                    ExtendedProperties = extendedProperty
                };
                // Enterprise Library routes entries to listeners by category, so this name must
                // match the logging configuration.
                logEvent.Categories.Add("Deploy");

                var w = Writer;
                if (w != null)
                    w.Write(logEvent);
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("Error logging: " + e.Message);
                // Pas de returns possibles ici... c'est void.
            }
        }

        /// <summary>
        /// Any priority not listed maps to None, which is sent as 0.
        /// </summary>
        protected PriorityFilter TranslatePriority(Priority priority)
        {
            switch (priority)
            {
                case Priority.Low:
                    return PriorityFilter.Low;
                case Priority.Medium:
                    return PriorityFilter.Medium;
                case Priority.High:
                    return PriorityFilter.High;
                case Priority.Critical:
                    return PriorityFilter.Critical;
                default:
                    return PriorityFilter.None;
            }            
        }

        /// <summary>
        /// Groups the listed Severity levels into five TraceEventType values, for example Notice
        /// becomes Information and Alert becomes Error; any value not listed becomes Information.
        /// </summary>
        protected TraceEventType TranslateTraceEventType(Severity severity)
        {
            switch (severity)
            {
                case Severity.Verbose:
                case Severity.Trace:
                case Severity.Debug:
                    return TraceEventType.Verbose;
                case Severity.Information:
                case Severity.Notice:
                    return TraceEventType.Information;
                case Severity.Warning:
                    return TraceEventType.Warning;
                case Severity.Error:
                case Severity.Alert:
                    return TraceEventType.Error;
                case Severity.Critical:
                case Severity.Fatal:
                    return TraceEventType.Critical;
                default:
                    return TraceEventType.Information;
            }
        }

    }
}
