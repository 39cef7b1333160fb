/*
 * Logs messages from a process-wide MlgLogger instance without blocking the caller: each
 * WriteLogEntryAssync overload formats its input and starts a thread-pool task that hands the text
 * to the nested MlgLogWriter singleton. MlgLogWriter resolves an Enterprise Library LogWriter from
 * the container once, then builds and writes one LogEntry per call. No queue sits in between, so
 * entries from separate calls may reach the writer in any order. The LogEnabled app setting, read
 * only in the constructor, can switch logging off. Exception overloads write the outer exception
 * and then, when asked, each inner one as a separate entry.
 */
#region Using Directives

using System;
using System.Configuration;
using System.Diagnostics;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

#endregion Using Directives

namespace Cynerix.iM2.Logging
{
    /// <summary>
    /// Singleton Logger for event logging.
    /// </summary>
    public sealed class MlgLogger
    {
        #region Singleton

        // Code from http://msdn.microsoft.com/en-us/library/ff650316.aspx to implement Singleton pattern
        // to auto create the singleton instance in a thread save way
        public static MlgLogger Instance
        {
            get
            {
                // Nested's static field is created on the first read of Instance, not when
                // MlgLogger itself is first touched.
                return Nested.logger;
            }
        }


        /// <summary>
        /// Holder class whose type initializer builds the singleton; the runtime runs it once, even
        /// under concurrent first access.
        /// </summary>
        class Nested
        {
            // Explicit static constructor to tell C# compiler
            // not to mark type as beforefieldinit
            static Nested()
            {
            }

            internal static readonly MlgLogger logger = new MlgLogger();
        }
        #endregion Singleton


        /// <summary>
        /// Volatile so the value set by the constructor is seen by threads calling the write
        /// methods; defaults to enabled.
        /// </summary>
        private volatile bool _logEnabled = true;

        /// <summary>
        /// Priority of the component data entries (measurement recorder).
        /// </summary>
        public const PriorityFilter FilterComponentData = PriorityFilter.Low;

        /// <summary>
        /// The constructor is public, so besides Instance, callers can create instances that each
        /// read the setting themselves.
        /// </summary>
        public MlgLogger()
        {
            try
            {
                var logEnabledString = ConfigurationManager.AppSettings["LogEnabled"];
                if (logEnabledString != null)
                {
                    // bool.Parse accepts only true or false, in any case and with surrounding
                    // spaces; "False" disables logging, while "0" throws FormatException and the
                    // catch leaves logging on.
                    _logEnabled = bool.Parse(ConfigurationManager.AppSettings["LogEnabled"].ToString());
                }

            }
            catch
            {
                // In case of failure, activate logging
                _logEnabled = true;
            }
        }

        #region WriteLogEntry

        #region WriteLogEntryAssync

        [EventLogPermissionAttribute(SecurityAction.Demand, PermissionAccess = EventLogPermissionAccess.Administer, MachineName = ".")]
        public void WriteLogEntryAssync(Exception exception, string message, TraceEventType traceEventType = TraceEventType.Error, PriorityFilter priorityFilter = PriorityFilter.High, bool logInnerExceptions = false)
        {
            WriteLogEntryAssync(exception, message, CategorySource.Error, traceEventType, priorityFilter, logInnerExceptions);
        }

        [EventLogPermissionAttribute(SecurityAction.Demand, PermissionAccess = EventLogPermissionAccess.Administer, MachineName = ".")]
        public void WriteLogEntryAssync(Exception exception, string message, CategorySource category, TraceEventType traceEventType = TraceEventType.Error, PriorityFilter priority = PriorityFilter.High, bool logInnerExceptions = false)
        {
            // Disabled logging skips even the formatting, so the exception details are never read.
            if (_logEnabled)
            {
                var builder = new StringBuilder();

                if (string.IsNullOrEmpty(message))
                {
                    message = "An exception occured:";
                }

                builder.Append(message);
                builder.Append(Environment.NewLine);
                // exception must not be null: reading Message would throw NullReferenceException
                // on the caller's thread.
                builder.AppendFormat("Message = {0}", exception.Message);
                builder.Append(Environment.NewLine);
                builder.AppendFormat("Type = {0}", exception.GetType().Name);
                builder.Append(Environment.NewLine);
                builder.AppendFormat("Stacktrace = {0}", exception.StackTrace);
                // Resolves to the CategorySource overload, which turns the whole block into one
                // background write.
                WriteLogEntryAssync(builder.ToString(), category, traceEventType, priority);

                if (logInnerExceptions)
                {
                    if (exception.InnerException != null)
                    {
                        // The recursion walks the InnerException chain and prefixes the message at
                        // each level: for outer message "X" with two nested exceptions, the
                        // entries read "X", "InnerException for: X" and "InnerException for:
                        // InnerException for: X".
                        WriteLogEntryAssync(exception.InnerException, "InnerException for: " + message, category, traceEventType, priority, logInnerExceptions);
                    }
                }
            }
        }

        [EventLogPermissionAttribute(SecurityAction.Demand, PermissionAccess = EventLogPermissionAccess.Administer, MachineName = ".")]
        public void WriteLogEntryAssync(string logMessage, string category, TraceEventType traceEventType, PriorityFilter priority)
        {
            // The local function captures the arguments, so the task can run after this method
            // returns.
            void action()
            {
                MlgLogWriter.Instance.WriteLogEntry(logMessage, category, traceEventType, priority);
            }
            if (_logEnabled)
            {
                // The caller never waits, and an exception inside the task, including a failure
                // creating MlgLogWriter, does not reach it.
                Task.Factory.StartNew(action);
            }
        }

        [EventLogPermissionAttribute(SecurityAction.Demand, PermissionAccess = EventLogPermissionAccess.Administer, MachineName = ".")]
        public void WriteLogEntryAssync(string logMessage, CategorySource category = CategorySource.General, TraceEventType traceEventType = TraceEventType.Information, PriorityFilter priority = PriorityFilter.Low)
        {
            void action()
            {
                MlgLogWriter.Instance.WriteLogEntry(logMessage, category, traceEventType, priority);
            }
            if (_logEnabled)
            {
                Task.Factory.StartNew(action);
            }
        }

        [EventLogPermissionAttribute(SecurityAction.Demand, PermissionAccess = EventLogPermissionAccess.Administer, MachineName = ".")]
        public void WriteLogEntryAssync(string logMessage, TraceEventType traceEventType, PriorityFilter priority = PriorityFilter.Low)
        {
            WriteLogEntryAssync(logMessage, CategorySource.General, traceEventType, priority);
        }

        #endregion WriteLogEntryAssync

        #endregion WriteLogEntry

        #region MlgLogWriter

        /// <summary>
        /// MlgLogWriter
        /// </summary>
        sealed class MlgLogWriter
        {
            /// <summary>
            /// Set once in the constructor; WriteLogEntry does nothing while it is null.
            /// </summary>
            private LogWriter defaultWriter;

            #region Singleton

            public static MlgLogWriter Instance
            {
                get
                {
                    return MlgLogWriter.Nested.logger;
                }
            }

            #endregion Singleton

            #region Ctor

            private MlgLogWriter()
            {
                try
                {
                    // Taken from whatever EnterpriseLibraryContainer.Current holds at first use,
                    // so a container replaced beforehand, as SyncLogger's fallback does, supplies
                    // the writer.
                    defaultWriter = EnterpriseLibraryContainer.Current.GetInstance<LogWriter>();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("MlgLogWriter defaultWriter failed loading: " + ex.Message);
                    // Rethrowing here fails Nested's type initializer; every later Instance read
                    // then throws TypeInitializationException, so each later write task fails too.
                    throw ex;
                }
            }

            #endregion Ctor

            #region WriteLogEntry

            [EventLogPermissionAttribute(SecurityAction.Demand, PermissionAccess = EventLogPermissionAccess.Administer, MachineName = ".")]
            public void WriteLogEntry(string logMessage, CategorySource category, TraceEventType traceEventType, PriorityFilter priority)
            {
                // Enum.GetName maps the value to its member name, e.g. Motor to "Motor"; for a
                // value outside CategorySource it returns null, which is then added as the
                // category.
                this.WriteLogEntry(logMessage, Enum.GetName(typeof(CategorySource), category), traceEventType, priority);
            }

            [EventLogPermissionAttribute(SecurityAction.Demand, PermissionAccess = EventLogPermissionAccess.Administer, MachineName = ".")]
            public void WriteLogEntry(string logMessage, string category, TraceEventType traceEventType, PriorityFilter priority)
            {
                if (defaultWriter != null)
                {
                    try
                    {
                        Dictionary<string, object> customlogParams = new Dictionary<string, object>();

                        // Fields mirror SyncLogger's entries except Title, which here is the
                        // constant EventTitle; Priority uses GetHashCode, which for this int-based
                        // enum gives the numeric value, e.g. 51 for Medium.
                        var entry = new LogEntry()
                        {
                            Win32ThreadId = Thread.CurrentThread.ManagedThreadId.ToString(),
                            Title = Constants.EventTitle,
                            EventId = Constants.EventId,
                            Message = logMessage,
                            Severity = traceEventType,
                            Priority = priority.GetHashCode(),
                            ExtendedProperties = customlogParams,
                        };

                        entry.Categories.Add(category);

                        // Written synchronously on the task's thread.
                        defaultWriter.Write(entry);
                    }
                    catch (Exception ex)
                    {
                        // A failure writing one entry is reported on Trace and dropped, so the
                        // task itself ends normally.
                        Trace.WriteLine("Failure logging: " + ex.Message);
                    }
                }
            }

            #endregion WriteLogEntry

            #region Nested

            class Nested
            {
                // Explicit static constructor to tell C# compiler
                // not to mark type as beforefieldinit
                static Nested()
                {
                }

                internal static readonly MlgLogWriter logger = new MlgLogWriter();
            }

            #endregion Nested
        }
        #endregion MlgLogWriter
    }
}
