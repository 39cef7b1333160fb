/*
 * Funnels log calls from any thread into one in-process BlockingCollection of LogEntry objects. A
 * single long-running task drains it and writes each entry with an Enterprise Library LogWriter,
 * so callers never wait on the log sink and entries are written in queue order. The static LogX
 * and WriteLogEntry methods only format text, pick a category, severity and priority, and enqueue.
 * The private constructor, run by the static Instance initializer, obtains the writer and creates
 * the task unstarted; the first access to Queue creates the collection and starts it.
 * StopSyncLogger cancels the task, waits for it and writes what remains in the queue on the
 * calling thread.
 */
#region Using Directives

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.Fluent;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.ServiceLocation;

#endregion Using Directives

namespace Cynerix.iM2.Logging
{
    /// <summary>
    /// Syncrone Logger Implementation
    /// </summary>
    public sealed class SyncLogger
    {
        #region Members

        /// <summary>
        /// Declared first, so its constructor runs during type initialization before
        /// defaultCategory and sync are assigned; the constructor must not use either.
        /// </summary>
        private static readonly SyncLogger Instance = new SyncLogger();
        /// <summary>
        /// Created lazily by the Queue property; every read goes through that property, so the
        /// listener gets started.
        /// </summary>
        private static BlockingCollection<LogEntry> queue;
        /// <summary>
        /// Shared by every entry built in WriteLogEntry; only the constructor and a first
        /// StartSyncLogger call set it.
        /// </summary>
        private static string eventTitle;
        /// <summary>
        /// Its token both stops the listener loop and serves as the task's cancellation token; once
        /// cancelled, it is never replaced.
        /// </summary>
        private CancellationTokenSource canceller = new CancellationTokenSource();
        private LogWriter writer;
        /// <summary>
        /// Created unstarted by the constructor; StartSyncLogger starts it only while its status is
        /// Created, so it runs at most once.
        /// </summary>
        private volatile Task listener;
        /// <summary>
        /// Category used by LogInfo, LogWarn and LogTrace; starts as "General".
        /// </summary>
        private static string defaultCategory = CategorySource.General.ToString();
        /// <summary>
        /// Guards queue creation and the start and stop of the listener.
        /// </summary>
        private static object sync = new object();

        #endregion Members

        #region Ctor

        /// <summary>
        /// Ctor
        /// </summary>
        private SyncLogger()
        {
            
            // The title has the form "{assembly name} - {version}" of the assembly calling this
            // constructor.
            eventTitle = string.Format("{0} - {1}", Assembly.GetCallingAssembly().GetName().Name, Assembly.GetCallingAssembly().GetName().Version);

            try
            {
                // Writing through the static Logger forces Enterprise Library to load its
                // configuration, so missing or faulty configuration shows up here as one of the
                // two exceptions below.
                Logger.Write("Create synclogger", CategorySource.General.ToString());
                writer = Logger.Writer;
            }
            catch (ActivationException ex)
            {
                // Falls back to a built-in configuration, then records why on the new writer;
                // other exception types are not caught and fail the type initializer.
                CreateDefaultLogging();
                var entry = new LogEntry();
                entry.Message = string.Format("No logging configuration available (ActivationException). New event log source created. Error: {0}", ex.Message);
                entry.Severity = TraceEventType.Error;
                writer.Write(entry);
            }
            catch (ConfigurationException ex)
            {
                CreateDefaultLogging();
                var entry = new LogEntry();
                entry.Message = string.Format("Problem with logging configuration (ConfigurationException). New event log source created. Error: {0}", ex.Message);
                entry.Severity = TraceEventType.Error;
                writer.Write(entry);
            }

            // The task is created here but started only through StartSyncLogger.
            listener = CreateLogTask();
        }

        /// <summary>
        /// CreateDefaultLogging
        /// </summary>
        private void CreateDefaultLogging()
        {
            var builder = new ConfigurationSourceBuilder();

            // Routes the General category, set as default, to the Windows Application event log
            // with a short text template, and sends entries of any category without a route (the
            // unprocessed special source, at all levels) to the same listener.
            builder.ConfigureLogging()
                   .WithOptions.DoNotRevertImpersonation()
                   .LogToCategoryNamed(CategorySource.General.ToString())
                   .WithOptions.SetAsDefaultCategory()
                   .SendTo.EventLog("Formatted EventLog TraceListener").FormatWith(new FormatterBuilder().TextFormatterNamed("Text Formatter")
                    .UsingTemplate("Timestamp: {timestamp}{newline}Message: {message}{newline}Category: {category}")).ToLog("Application")
                   .SpecialSources.UnprocessedCategory.WithOptions.ToSourceLevels(SourceLevels.All)
                   .SendTo.SharedListenerNamed("Formatted EventLog TraceListener");

            var configurationSource = new DictionaryConfigurationSource();
            builder.UpdateConfigurationWithReplace(configurationSource);
            // Replaces the process-wide container, so later resolutions of LogWriter anywhere in
            // the process, including MlgLogger's first writer lookup, get this configuration.
            EnterpriseLibraryContainer.Current = EnterpriseLibraryContainer.CreateDefaultContainer(configurationSource);

            writer = EnterpriseLibraryContainer.Current.GetInstance<LogWriter>();
        }

        #endregion Ctor

        #region Properties

        /// <summary>
        /// Gives direct access to the writer; writing through it bypasses the queue and its
        /// ordering.
        /// </summary>
        public LogWriter Writer
        {
            get { return writer; }
        }

        /// <summary>
        /// Default category
        /// </summary>
        public static string DefaultCategory
        {
            get { return SyncLogger.defaultCategory; }
            // Takes effect for calls made afterwards; a null here gives entries a null category.
            set { SyncLogger.defaultCategory = value; }
        }

        /// <summary>
        /// LOG QUEUE
        /// </summary>
        private static BlockingCollection<LogEntry> Queue
        {
            get
            {
                // Double-checked lock: the outer test skips locking once the queue exists, and the
                // inner one stops two threads from both creating it.
                if (queue == null)
                {
                    // To ensure that the singleton instance gets created in a thread safe manner
                    lock (sync)
                    {
                        if (queue == null)
                        {
                            queue = new BlockingCollection<LogEntry>();
                            var instance = GetInstance();
                            // Starting the listener here means the first log call, e.g. LogInfo,
                            // both creates the queue and starts writing; if StartSyncLogger
                            // already ran, this call does nothing.
                            instance.StartSyncLogger(null);
                        }
                    }
                }
                return queue;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Format
        /// </summary>
        /// <param name="logMessage"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private static string Format(string logMessage, params object[] args)
        {
            string message = logMessage;

            // Without arguments the message is used verbatim, so braces in it stay literal; with
            // arguments, a malformed format string throws FormatException to the caller, because
            // Format runs outside WriteLogEntry's try block.
            if (args != null && args.Length > 0)
                message = string.Format(logMessage, args);
            return message;
        }

        /// <summary>
        /// GetInstance
        /// </summary>
        /// <returns></returns>
        public static SyncLogger GetInstance()
        {
            return Instance;
        }

        #region Exception

        /// <summary>
        /// LogException
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="message"></param>
        public static void LogException(System.Exception exception, string message, bool logInnerExceptions = false)
        {
            // Resolves to the overload without a category, so the entry goes to category Error at
            // priority High.
            SyncLogger.WriteLogEntry(exception, message, System.Diagnostics.TraceEventType.Error, PriorityFilter.High, logInnerExceptions);
        }

        /// <summary>
        /// LogException
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="category"></param>
        /// <param name="message"></param>
        public static void LogException(System.Exception exception, string category, string message, bool logInnerExceptions = false)
        {
            SyncLogger.WriteLogEntry(exception, message, category, System.Diagnostics.TraceEventType.Error, PriorityFilter.High, logInnerExceptions);
        }

        #endregion Exception

        #region Info

        /// <summary>
        /// LogInfo
        /// </summary>
        /// <param name="logMessage"></param>
        /// <param name="args"></param>
        public static void LogInfo(string logMessage, params object[] args)
        {            
            // DefaultCategory is a string, so this calls the string overload and picks up any
            // value set through DefaultCategory.
            LogInfoCategory(DefaultCategory, logMessage, args);
        }

        /// <summary>
        /// LogInfoCategory
        /// </summary>
        /// <param name="category"></param>
        /// <param name="logMessage"></param>
        /// <param name="args"></param>
        public static void LogInfoCategory(CategorySource category, string logMessage, params object[] args)
        {
            // ToString gives the member name, e.g. CategorySource.Motor becomes "Motor".
            LogInfoCategory(category.ToString(), logMessage, args);
        }

        /// <summary>
        /// LogInfoCategory
        /// </summary>
        /// <param name="category"></param>
        /// <param name="logMessage"></param>
        /// <param name="args"></param>
        public static void LogInfoCategory(string category, string logMessage, params object[] args)
        {
            var message = Format(logMessage, args);

            // Information at priority Low (76).
            WriteLogEntry(message, category, TraceEventType.Information, PriorityFilter.Low);
        }

        #endregion Info

        #region Warn

        /// <summary>
        /// LogWarn
        /// </summary>
        /// <param name="logMessage"></param>
        /// <param name="args"></param>
        public static void LogWarn(string logMessage, params object[] args)
        {
            LogWarnCategory(DefaultCategory, logMessage, args);
        }

        /// <summary>
        /// LogWarnCategory
        /// </summary>
        /// <param name="category"></param>
        /// <param name="logMessage"></param>
        /// <param name="args"></param>
        public static void LogWarnCategory(CategorySource category, string logMessage, params object[] args)
        {
            LogWarnCategory(category.ToString(), logMessage, args);
        }

        /// <summary>
        /// LogWarnCategory
        /// </summary>
        /// <param name="category"></param>
        /// <param name="logMessage"></param>
        /// <param name="args"></param>
        public static void LogWarnCategory(string category, string logMessage, params object[] args)
        {
            var message = Format(logMessage, args);

            // Warning at priority Medium (51).
            WriteLogEntry(message, category, System.Diagnostics.TraceEventType.Warning, PriorityFilter.Medium);
        }

        #endregion Warn

        #region Error

        /// <summary>
        /// LogError
        /// </summary>
        /// <param name="logMessage"></param>
        /// <param name="args"></param>
        public static void LogError(string logMessage, params object[] args)
        {
            // Unlike LogInfo, LogWarn and LogTrace, this ignores DefaultCategory and always uses
            // Error.
            LogErrorCategory(CategorySource.Error, logMessage, args);
        }

        /// <summary>
        /// LogErrorCategory
        /// </summary>
        /// <param name="category"></param>
        /// <param name="logMessage"></param>
        /// <param name="args"></param>
        public static void LogErrorCategory(CategorySource category, string logMessage, params object[] args)
        {
            LogErrorCategory(category.ToString(), logMessage, args);
        }

        /// <summary>
        /// LogErrorCategory
        /// </summary>
        /// <param name="category"></param>
        /// <param name="logMessage"></param>
        /// <param name="args"></param>
        public static void LogErrorCategory(string category, string logMessage, params object[] args)
        {
            var message = Format(logMessage, args);

            // Error at priority High (26).
            WriteLogEntry(message, category, System.Diagnostics.TraceEventType.Error, PriorityFilter.High);
        }

        #endregion Error

        #region Trace

        /// <summary>
        /// LogTrace
        /// </summary>
        /// <param name="logMessage"></param>
        /// <param name="args"></param>
        public static void LogTrace(string logMessage, params object[] args)
        {
            LogTraceCategory(DefaultCategory, logMessage, args);
        }

        /// <summary>
        /// LogTraceCategory
        /// </summary>
        /// <param name="category"></param>
        /// <param name="logMessage"></param>
        /// <param name="args"></param>
        public static void LogTraceCategory(CategorySource category, string logMessage, params object[] args)
        {
            LogTraceCategory(category.ToString(), logMessage, args);
        }

        /// <summary>
        /// LogTraceCategory
        /// </summary>
        /// <param name="category"></param>
        /// <param name="logMessage"></param>
        /// <param name="args"></param>
        public static void LogTraceCategory(string category, string logMessage, params object[] args)
        {
            var message = Format(logMessage, args);

            // Verbose at priority Low; LogCategory below produces identical entries.
            WriteLogEntry(message, category, System.Diagnostics.TraceEventType.Verbose, PriorityFilter.Low);
        }

        #endregion Trace

        #region Category

        /// <summary>
        /// LogCategory
        /// </summary>
        /// <param name="category"></param>
        /// <param name="logMessage"></param>
        /// <param name="args"></param>
        public static void LogCategory(CategorySource category, string logMessage, params object[] args)
        {
            LogCategory(category.ToString(), logMessage, args);
        }

        /// <summary>
        /// LogCategory
        /// </summary>
        /// <param name="category"></param>
        /// <param name="logMessage"></param>
        /// <param name="args"></param>
        public static void LogCategory(string category, string logMessage, params object[] args)
        {
            var message = Format(logMessage, args);

            WriteLogEntry(message, category, System.Diagnostics.TraceEventType.Verbose, PriorityFilter.Low);
        }

        #endregion Category

        #endregion Methods


        #region Handling LogEntries

        #region WriteLogEntry

        /// <summary>
        /// WriteLogEntry
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="message"></param>
        /// <param name="traceEventType"></param>
        /// <param name="priority"></param>
        [EventLogPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, PermissionAccess = EventLogPermissionAccess.Administer, MachineName = ".")]
        public static void WriteLogEntry(System.Exception exception, string message, System.Diagnostics.TraceEventType traceEventType = System.Diagnostics.TraceEventType.Error, PriorityFilter priority = PriorityFilter.High, bool logInnerExceptions = false)
        {
            // Without a category argument, exceptions are filed under Error.
            WriteLogEntry(exception, message, CategorySource.Error, traceEventType, priority, logInnerExceptions);
        }

        /// <summary>
        /// WriteLogEntry
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="message"></param>
        /// <param name="category"></param>
        /// <param name="traceEventType"></param>
        /// <param name="priority"></param>
        [EventLogPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, PermissionAccess = EventLogPermissionAccess.Administer, MachineName = ".")]
        public static void WriteLogEntry(System.Exception exception, string message, CategorySource category, TraceEventType traceEventType, PriorityFilter priority, bool logInnerExceptions = false)
        {
            WriteLogEntry(exception, message, category.ToString(), traceEventType, priority, logInnerExceptions);
        }

        /// <summary>
        /// WriteLogEntry
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="message"></param>
        /// <param name="category"></param>
        /// <param name="traceEventType"></param>
        /// <param name="priority"></param>
        [EventLogPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, PermissionAccess = EventLogPermissionAccess.Administer, MachineName = ".")]
        public static void WriteLogEntry(System.Exception exception, string message, string category, TraceEventType traceEventType, PriorityFilter priority, bool logInnerExceptions = false, bool useLineFeedInMessage = true)
        {


            var builder = new System.Text.StringBuilder();

            // A null or empty message gets a fixed header, and that substituted text is also what
            // the inner-exception entries are prefixed with.
            if (string.IsNullOrEmpty(message))
            {
                message = "An exception occured:";
            }

            builder.Append(message);
            builder.Append(System.Environment.NewLine);
            // exception must not be null; this method has no catch, so a NullReferenceException
            // reaches the caller.
            builder.AppendFormat("Message = {0}", exception.Message);
            builder.Append(System.Environment.NewLine);
            builder.AppendFormat("Type = {0}", exception.GetType().Name);
            builder.Append(System.Environment.NewLine);
            builder.AppendFormat("Stacktrace = {0}", exception.StackTrace);

            // With useLineFeedInMessage false, every Environment.NewLine, including those within
            // the stack trace, becomes a single space, giving a one-line entry.
            if (useLineFeedInMessage)
                WriteLogEntry(builder.ToString(), category, traceEventType, priority);
            else
                WriteLogEntry(builder.ToString().Replace(System.Environment.NewLine, " "), category, traceEventType, priority);

            if (logInnerExceptions)
            {
              
                if (exception.InnerException != null)
                {
                    // The recursion passes the same flags down and grows the prefix at each level:
                    // outer message "X" gives "InnerException for: X", then "InnerException for:
                    // InnerException for: X"; each level is queued after its parent.
                    WriteLogEntry(exception.InnerException, "InnerException for: " + message, category, traceEventType, priority, logInnerExceptions, useLineFeedInMessage);
                }
            }
        }

        /// <summary>
        /// WriteLogEntry
        /// </summary>
        /// <param name="logMessage"></param>
        /// <param name="category"></param>
        /// <param name="traceEventType"></param>
        /// <param name="priority"></param>
        [EventLogPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, PermissionAccess = EventLogPermissionAccess.Administer, MachineName = ".")]
        public static void WriteLogEntry(string logMessage, CategorySource category, System.Diagnostics.TraceEventType traceEventType, PriorityFilter priority)
        {
            // ToString turns the enum into its member name before the shared string path.
            WriteLogEntry(logMessage, category.ToString(), traceEventType, priority);
        }

        /// <summary>
        /// WriteLogEntry
        /// </summary>
        /// <param name="logMessage"></param>
        /// <param name="category"></param>
        /// <param name="traceEventType"></param>
        /// <param name="priority"></param>
        [EventLogPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, PermissionAccess = EventLogPermissionAccess.Administer, MachineName = ".")]
        public static void WriteLogEntry(string logMessage, string category, TraceEventType traceEventType, PriorityFilter priority)
        {
            // Failures building or queuing the entry are reported on Trace and dropped instead of
            // reaching the caller.
            try
            {
                Dictionary<string, object> customlogParams = new Dictionary<string, object>();

                // Records the managed id of the thread calling this method, not the listener's,
                // and the current eventTitle; Priority is the numeric level, e.g. 51 for Medium.
                LogEntry entry = new LogEntry()
                {
                    Win32ThreadId = Thread.CurrentThread.ManagedThreadId.ToString(),
                    Title = eventTitle,
                    EventId =  Constants.EventId,
                    Message = logMessage,
                    Severity = traceEventType,
                    Priority = (int)priority,
                    ExtendedProperties = customlogParams,
                    Categories = { category },
                };
                WriteLogEntry(entry);
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Failure logging: " + ex.Message);
            }
        }

        /// <summary>
        /// WriteLogEntry
        /// </summary>
        /// <param name="entry"></param>
        [EventLogPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, PermissionAccess = EventLogPermissionAccess.Administer, MachineName = ".")]
        public static void WriteLogEntry(LogEntry entry)
        {
            // Called directly, this has no catch; reading Queue here creates the queue and starts
            // the listener on first use.
            Queue.Add(entry);
        }

        #endregion WriteLogEntry

        #region Asyn Logging Thread

        /// <summary>
        /// Start/restart the logging thread
        /// </summary>
        public void StartSyncLogger(string title)
        {
            // sync is the same lock the Queue property takes, so a start cannot race queue
            // creation.
            lock (sync)
            {
                // Only an unstarted task is started; a running or stopped one is left as is, so a
                // title passed after the first log call is ignored. To set one, call
                // GetInstance().StartSyncLogger(title) before logging anything.
                if (listener.Status == TaskStatus.Created)
                {
                    if (!string.IsNullOrEmpty(title))
                    {
                        eventTitle = title;
                    }
                    listener.Start();
                }
            }
        }

        /// <summary>
        /// Stop the logging thread
        /// </summary>
        public void StopSyncLogger()
        {
            lock (sync)
            {
                if (listener == null)
                {
                    return;
                }

                try
                {
                    // Cancelling wakes the listener's TryTake, which throws
                    // OperationCanceledException and ends the task as Canceled; Wait then reports
                    // this as an AggregateException.
                    canceller.Cancel();
                    listener.Wait();
                }
                catch (System.AggregateException ex)
                {
                    if (ex.InnerException is System.OperationCanceledException)
                    {
                        // No AggregateException from Wait leaves this method; for cancellations,
                        // Handle marks all inner exceptions handled.
                        ex.Handle(x => true);
                    }
                }

                // Runs after Wait has returned or thrown, so the leftover entries are written on
                // this thread without racing the listener.
                FinishLogging();
            }
        }

        /// <summary>
        /// CreateLogTask
        /// </summary>
        /// <returns></returns>
        private Task CreateLogTask()
        {
            // The state parameter obj is unused; LongRunning asks the scheduler for a dedicated
            // thread, since the loop blocks for the task's whole life.
            return new Task((obj) =>
            {
                LogEntry entry;

                while (!canceller.Token.IsCancellationRequested)
                {
                    // The 1000 ms timeout makes the loop recheck cancellation at least once a
                    // second, and the token lets cancellation interrupt the wait at once.
                    if (Queue.TryTake(out entry, 1000, canceller.Token))
                    {
                        // An exception thrown by the writer is not caught and ends the task, after
                        // which the task writes no more queued entries.
                        writer.Write(entry);
                    }
                }
            }, canceller.Token, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// FinishLogging
        /// </summary>
        private void FinishLogging()
        {
            // Takes a snapshot of the count, so entries added while draining stay queued beyond
            // that number; e.g. with 3 queued and 2 added meanwhile, only 3 are written.
            int count = Queue.Count;

            for (int i = 0; i < count; i++)
            {
                LogEntry entry;

                // Waits at most 10 ms per entry and stops at the first empty take.
                if (!Queue.TryTake(out entry, 10))
                { break; }

                writer.Write(entry);
            }
        }

        #endregion Asyn Logging Thread

        #endregion Handling LogEntries
    }
}
