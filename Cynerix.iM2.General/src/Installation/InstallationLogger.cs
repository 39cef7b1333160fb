/*
 * Provides the shared installation logger and parsers for Windows Installer command-line switches.
 * InstallationLogger sends plain messages and exception details to the trace output through two
 * overridable OnLog methods. It writes events to the Windows event log under a source named after
 * the current process unless set otherwise. Log, LogError and LogEvent catch their own failures,
 * so a logging problem does not interrupt an installation. WindowsInstallerOptions turns switches
 * such as /lv* and /qb into flag and level values, and ExtendedInstaller stores the parsed log
 * options on the logger.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace Cynerix.iM2.General.Installation
{
    /// <summary>
    /// Installation logger
    /// </summary>
    public class InstallationLogger
    {
        /// <summary>
        /// Created lazily on the first read of Instance. Because every caller reads Instance each
        /// time, assigning a subclass that overrides OnLog redirects all output from actions and
        /// ExtendedInstaller.
        /// </summary>
        private static InstallationLogger _instance;

        #region Properties

        public static InstallationLogger Instance
        {
            get { return _instance ?? (_instance = new InstallationLogger()); }
            set { _instance = value; }
        }

        /// <summary>
        /// Starts as None; ExtendedInstaller sets it from the process command line before
        /// installing or uninstalling.
        /// </summary>
        public WindowsInstallerLogOptions LogOptions
        {
            get;
            set;
        }

        #endregion

        #region Ctor

        public InstallationLogger()
        {
            LogOptions = WindowsInstallerLogOptions.None;
        }

        /// <summary>
        /// Logs a message
        /// </summary>
        /// <param name="message">the message to log</param>
        protected virtual void OnLog(string message)
        {
            // Default sink is System.Diagnostics.Trace, so output goes to whatever trace listeners
            // are configured.
            Trace.WriteLine(message);
        }

        /// <summary>
        /// Logs a message and error to output
        /// </summary>
        /// <param name="error">the error to log</param>
        protected virtual void OnLog(string message, Exception exception)
        {
            // Writes the message followed by the full exception details block.
            Trace.WriteLine(InstallationHelper.BuildExceptionDetails(message, exception));
        }

        #endregion

        #region Operations

        /// <summary>
        /// On first read the source falls back to the current process name and caches it; a process
        /// started as setup.exe yields "setup". The same name titles the installer's dialogs.
        /// </summary>
        private string _eventLogSource;

        /// <summary>
        /// Log event source
        /// </summary>
        public string EventLogSource
        {
            get
            {
                if (_eventLogSource == null)
                {
                    _eventLogSource = Process.GetCurrentProcess().ProcessName;
                }
                return _eventLogSource;
            }
            set
            {
                _eventLogSource = value;
            }
        }

        /// <summary>
        /// Logs a critical error event
        /// </summary>
        /// <param name="message">the message</param>
        /// <param name="error">the error</param>
        /// <param name="code">the error code for reporting purposes</param>
        public void LogCriticalErrorEvent(string message, Exception error, int code)
        {
            // The details text is built before LogEvent's guard and written as an Error entry.
            // ExtendedInstaller passes codes 451, 452 and 453 for its phase failures.
            this.LogEvent(InstallationHelper.BuildExceptionDetails(message, error), EventLogEntryType.Error, code);
        }

        /// <summary>
        /// Logs an event
        /// </summary>
        /// <param name="description">the description message</param>
        /// <param name="type">the type loggable</param>
        /// <param name="code">the code associate with the event</param>
        public void LogEvent(string description, EventLogEntryType type, int code)
        {
            try
            {
                // A missing source is registered under the Application log, which usually needs
                // administrative rights. Any failure here or in the write goes to the trace output
                // through LogError instead of being thrown.
                if (!EventLog.SourceExists(EventLogSource))
                {
                    EventLog.CreateEventSource(EventLogSource, "Application");
                }
                EventLog.WriteEntry(EventLogSource, description, type, code);
            }
            catch (Exception error)
            {
                this.LogError("Failure writing to eventlog", error);
            }
        }

        /// <summary>
        /// Logs a message
        /// </summary>
        /// <param name="format">the message format</param>
        /// <param name="args">the message arguments</param>
        public void Log(string format, params object[] args)
        {
            try
            {
                // string.Format errors are swallowed along with sink failures, so a call like
                // Log("{1}", x) with only one argument silently writes nothing.
                OnLog(string.Format(format, args));
            }
            catch { /* Do nothing */ }
        }

        /// <summary>
        /// Logs a message including an error
        /// </summary>
        /// <param name="message">the message to log</param>
        public void Log(string message)
        {
            // This non-params overload receives single-string calls like Log("Installing .."), so
            // braces in the text are written literally rather than parsed as format items.
            try
            {
                OnLog(message);
            }
            catch { /* Do nothing */ }
        }

        /// <summary>
        /// Logs an error
        /// </summary>
        /// <param name="format">the message format</param>
        /// <param name="exception">the associated exception</param>
        /// <param name="args">the string format args</param>
        public void LogError(string format, Exception exception, params object[] args)
        {
            // Only the message is formatted, and the exception is rendered separately. For
            // example, LogError("{0}: {1} failure", error, "OnAfterInstall", "AuditCacheAction")
            // writes "OnAfterInstall: AuditCacheAction failure" followed by the details block.
            try
            {
                OnLog(string.Format(format, args), exception);
            }
            catch { /* Do nothing */ }
        }

        /// <summary>
        /// Logs an error
        /// </summary>
        /// <param name="message">the message to associate</param>
        /// <param name="exception">the associated exception</param>
        public void LogError(string message, Exception exception)
        {
            // The two-argument call LogError(message, error) binds here, so message is not treated
            // as a format string.
            try
            {
                OnLog(message, exception);
            }
            catch { /* Do nothing */ }
        }

        /// <summary>
        /// Logs an error
        /// </summary>
        /// <param name="exception">the associated exception</param>
        public void LogError(Exception exception)
        {
            try
            {
                // With an empty message, the output starts with an empty line before the details
                // block.
                OnLog(string.Empty, exception);
            }
            catch { /* Do nothing */ }
        }
        #endregion
    }

    /// <summary>
    /// Stateless parsers for Windows Installer command-line switches. Both skip arguments that are
    /// null, shorter than two characters or not starting with "/", and any exception falls back to
    /// the default result.
    /// </summary>
    public static class WindowsInstallerOptions
    {
        /// <summary>
        /// Parses logging options from the commandline arguments
        /// </summary>
        /// <param name="args">the arguments array</param>
        /// <returns>the options or none on failure to parse any provided ones</returns>
        /// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa367803(v=vs.85).aspx"/>
        public static WindowsInstallerLogOptions ParseLogOptions(string[] args)
        {
            WindowsInstallerLogOptions options = WindowsInstallerLogOptions.None;
            try
            {
                if (args != null && args.Length != 0)
                {
                    foreach (string param in args)
                    {
                        if (param != null && param.Length >= 2 && param.StartsWith("/"))
                        {
                            // The text after "/" must be a lowercase "l" followed by at least one
                            // flag character, so "/lv*" matches while "/l", "/L*v" and "/log" do
                            // not.
                            if (System.Text.RegularExpressions.Regex.IsMatch(param.Substring(1), "^[l][iwearucmpv+!*]+$"))
                            {
                                // Flags are then detected anywhere in the whole argument, so
                                // "/lv*" yields VerboseOutput and Wildcard.
                                options = WindowsInstallerLogOptions.None;

                                if (param.IndexOf('i') != -1)
                                {
                                    options |= WindowsInstallerLogOptions.StatusMessages;
                                }
                                if (param.IndexOf('w') != -1)
                                {
                                    options |= WindowsInstallerLogOptions.NonFatalWarnings;
                                }
                                if (param.IndexOf('e') != -1)
                                {
                                    options |= WindowsInstallerLogOptions.AllErrorMessages;
                                }
                                if (param.IndexOf('a') != -1)
                                {
                                    options |= WindowsInstallerLogOptions.StartupOfActions;
                                }
                                if (param.IndexOf('r') != -1)
                                {
                                    options |= WindowsInstallerLogOptions.ActionSpecificRecords;
                                }
                                if (param.IndexOf('u') != -1)
                                {
                                    options |= WindowsInstallerLogOptions.UserRequests;
                                }
                                if (param.IndexOf('c') != -1)
                                {
                                    options |= WindowsInstallerLogOptions.InitialUserInterfaceParameters;
                                }
                                if (param.IndexOf('m') != -1)
                                {
                                    options |= WindowsInstallerLogOptions.OutOfMemory;
                                }
                                if (param.IndexOf('p') != -1)
                                {
                                    options |= WindowsInstallerLogOptions.TerminalProperties;
                                }
                                if (param.IndexOf('v') != -1)
                                {
                                    options |= WindowsInstallerLogOptions.VerboseOutput;
                                }
                                if (param.IndexOf('+') != -1)
                                {
                                    options |= WindowsInstallerLogOptions.AppendToExistingFile;
                                }
                                if (param.IndexOf('!') != -1)
                                {
                                    options |= WindowsInstallerLogOptions.ClearEachLineInFile;
                                }
                                if (param.IndexOf('*') != -1)
                                {
                                    options |= WindowsInstallerLogOptions.Wildcard;
                                }

                                // Only the first matching log switch is used, and later ones are
                                // ignored.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // On any exception the result resets to None rather than keeping a partial set of
                // flags.
                options = WindowsInstallerLogOptions.None;
            }
            return options;
        }

        /// <summary>
        /// Parses UI levels from the commandline arguments
        /// </summary>
        /// <param name="args">the arguments array</param>
        /// <returns>the options or none on failure to parse any provided ones</returns>
        /// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa367803(v=vs.85).aspx"/>
        public static WindowsInstallerUILevel ParseUILevel(string[] args)
        {
            // Defaults to Full when no UI switch is present.
            WindowsInstallerUILevel level = WindowsInstallerUILevel.Full;
            try
            {
                if (args != null && args.Length != 0)
                {
                    foreach (string param in args)
                    {
                        if (param != null && param.Length >= 2 && param.StartsWith("/"))
                        {
                            // Matching is exact and case-sensitive, with no early exit, so the
                            // last recognised switch wins. "/qb /qn" yields None, while "/QN" or
                            // "/qb!" are ignored.
                            switch (param.Substring(1))
                            {
                                // Both /q and /qn mean no UI.
                                case "q":
                                case "qn":
                                    {
                                        level = WindowsInstallerUILevel.None;
                                    }
                                    break;
                                case "qn+":
                                    {
                                        level = WindowsInstallerUILevel.Marginal;
                                    }
                                    break;
                                case "qb":
                                    {
                                        level = WindowsInstallerUILevel.Basic;
                                    }
                                    break;
                                case "qb+":
                                    {
                                        level = WindowsInstallerUILevel.BasicPlus;
                                    }
                                    break;
                                case "qb-":
                                    {
                                        level = WindowsInstallerUILevel.BasicMinus;
                                    }
                                    break;
                                case "qr":
                                    {
                                        level = WindowsInstallerUILevel.Reduced;
                                    }
                                    break;
                                case "qf":
                                    {
                                        level = WindowsInstallerUILevel.Full;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                level = WindowsInstallerUILevel.Full;
            }
            return level;
        }

    }
}
