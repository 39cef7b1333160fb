/*
 * Gives one code unit a fixed log category and passes its messages to SyncLogger's static
 * WriteLogEntry methods, which queue them for a background writer. The category is the calling
 * assembly's manifest module name, or a string given to the constructor; overloads that take a
 * category argument use that category for one call instead. Each method family fixes the
 * TraceEventType and a default PriorityFilter: information Low, warning Medium, critical and error
 * Critical. The exception overloads log inner exceptions by default and flatten each entry onto
 * one line.
 */
#region Using Directives

using System;

#endregion Using Directives

namespace Cynerix.iM2.Logging
{
    public sealed class AssemblyLogger
    {
        /// <summary>
        /// Set once by a constructor and used by every overload without a category argument; those
        /// overloads call ToString on it, so it must not be null or they throw
        /// NullReferenceException.
        /// </summary>
        string logCategory;

        /// <summary>
        /// Uses the calling assembly information as the category
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AssemblyLogger()
        {
            // This reads the module of the assembly whose code called this constructor, so each
            // calling assembly gets its own category.
            this.logCategory = System.Reflection.Assembly.GetCallingAssembly().ManifestModule.Name;
        }

        /// <summary>
        /// Uses the given calling assembly info as the category
        /// </summary>
        public AssemblyLogger(string callingAssembly)
        {
            // Stored as given, with no check; for example, new AssemblyLogger("Motor") files
            // message-only calls under category "Motor".
            this.logCategory = callingAssembly;
        }

        #region LogInfo

        /// <summary>
        /// LogInfo
        /// </summary>
        public void LogInfo(string message, PriorityFilter priorityFilter = PriorityFilter.Low)
        {
            // Queued at Information severity; the default priority Low is sent as 76.
            SyncLogger.WriteLogEntry(message, logCategory.ToString(), System.Diagnostics.TraceEventType.Information, priorityFilter);
        }

        /// <summary>
        /// LogInfo
        /// </summary>
        public void LogInfo(string category, string message, PriorityFilter priorityFilter = PriorityFilter.Low)
        {
            SyncLogger.WriteLogEntry(message, category, System.Diagnostics.TraceEventType.Information, priorityFilter);
        }

        #endregion LogInfo

        #region LogCritical

        /// <summary>
        /// LogCritical
        /// </summary>
        public void LogCritical(string message, PriorityFilter priorityFilter = PriorityFilter.Critical)
        {
            // Critical severity with default priority Critical, sent as 1.
            SyncLogger.WriteLogEntry(message, logCategory.ToString(), System.Diagnostics.TraceEventType.Critical, priorityFilter);
        }

        /// <summary>
        /// LogCritical
        /// </summary>
        public void LogCritical(string category, string message, PriorityFilter priorityFilter = PriorityFilter.Critical)
        {
            SyncLogger.WriteLogEntry(message, category, System.Diagnostics.TraceEventType.Critical, priorityFilter);
        }

        #endregion LogCritical

        #region LogWarning

        /// <summary>
        /// LogWarning
        /// </summary>
        public void LogWarning(string message, PriorityFilter priorityFilter = PriorityFilter.Medium)
        {
            // Warning severity; the default priority Medium is sent as 51.
            SyncLogger.WriteLogEntry(message, logCategory.ToString(), System.Diagnostics.TraceEventType.Warning, priorityFilter);
        }

        /// <summary>
        /// LogWarning
        /// </summary>
        public void LogWarning(string category, string message, PriorityFilter priorityFilter = PriorityFilter.Medium)
        {
            SyncLogger.WriteLogEntry(message, category, System.Diagnostics.TraceEventType.Warning, priorityFilter);
        }

        #endregion LogWarning

        #region LogError

        /// <summary>
        /// LogError
        /// </summary>
        public void LogError(string message, PriorityFilter priorityFilter = PriorityFilter.Critical)
        {
            // Error severity shares the Critical default with LogCritical, so the two differ only
            // in TraceEventType.
            SyncLogger.WriteLogEntry(message, logCategory.ToString(), System.Diagnostics.TraceEventType.Error, priorityFilter);
        }

        /// <summary>
        /// LogError
        /// </summary>
        public void LogError(string category, string message, PriorityFilter priorityFilter = PriorityFilter.Critical)
        {
            SyncLogger.WriteLogEntry(message, category, System.Diagnostics.TraceEventType.Error, priorityFilter);
        }

        /// <summary>
        /// LogError
        /// </summary>
        public void LogError(string message, Exception exception, bool logInnerExceptions = true, PriorityFilter priorityFilter = PriorityFilter.Critical)
        {
            // Passes false for useLineFeedInMessage, so SyncLogger replaces every newline in the
            // text, stack trace included, with a space; with logInnerExceptions, each inner
            // exception becomes its own entry after the outer one.
            SyncLogger.WriteLogEntry(exception, message, logCategory.ToString(), System.Diagnostics.TraceEventType.Error, priorityFilter, logInnerExceptions, false);
        }

        /// <summary>
        /// LogError
        /// </summary>
        public void LogError(string category, string message, Exception exception, bool logInnerExceptions = true, PriorityFilter priorityFilter = PriorityFilter.Critical)
        {
            SyncLogger.WriteLogEntry(exception, message, category, System.Diagnostics.TraceEventType.Error, priorityFilter, logInnerExceptions, false);
        }

        /// <summary>
        /// LogError
        /// </summary>
        public void LogError(Exception exception, bool logInnerExceptions = true, PriorityFilter priorityFilter = PriorityFilter.Critical)
        {
            // An empty message makes SyncLogger substitute "An exception occured:"; the call
            // resolves to the (message, exception) overload and so uses the stored category.
            LogError(string.Empty, exception, logInnerExceptions, priorityFilter);
        }

        #endregion LogError
    }
}
