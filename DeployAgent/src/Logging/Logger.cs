/*
 * Provides one shared logger, a TraceLogger unless another is assigned, whose public methods turn
 * a message, format arguments or exception into text and pass it to the subclass's DoLog. Each
 * layer catches its own failures. Formatting or exception-rendering errors are logged instead as a
 * Medium Warning, and exceptions from DoLog are swallowed, so no logging call lets an exception
 * escape to its caller.
 */
using System;
using System.Diagnostics;
using System.Text;


namespace DeployAgent.Logging
{
    public abstract class Logger : IDisposable
    {
        private static Logger _instance;

        public static Logger Instance
        {
            get { return _instance ?? (_instance = new TraceLogger()); }
            set { _instance = value; }
        }

        protected Logger()
        {
        }

        /// <summary>
        /// Log a format string
        /// </summary>
        public void LogFormat(string format, Priority priority, Severity severity, params object[] args)
        {
            try
            {
                // A mismatch between placeholders and arguments throws FormatException here, and
                // the fallback logs that failure instead of the intended message.
                Log(string.Format(format, args), priority, severity);
            }
            catch (Exception e)
            {
                Log("failure formatting message to log", e, Priority.Medium, Severity.Warning);
            }
        }

        public void LogFormat(string format, Exception exception, Priority priority, Severity severity, params object[] args)
        {
            try
            {
                Log(string.Format(format, args), exception, priority, severity);
            }
            catch (Exception e)
            {
                Log("failure formatting message to log", e, Priority.Medium, Severity.Warning);
            }
        }

        public void Log(string message, Exception exception, Priority priority, Severity severity)
        {
            try
            {
                var sb = new StringBuilder(message);

                // Appending a newline with AppendLine leaves a blank line between the message and
                // the exception details.
                sb.AppendLine(Environment.NewLine);

                sb.AppendLine("Type: " + exception.GetType().FullName);
                sb.AppendLine("Message: " + exception.Message);
                sb.AppendLine("Stacktrace: " + exception.StackTrace);

                sb.AppendLine(Environment.NewLine);

                // Walks the whole inner-exception chain but records only the type and message of
                // each inner exception, so inner stack traces are left out.
                while ((exception = exception.InnerException) != null)
                {
                    sb.AppendLine("Inner type: " + exception.GetType().FullName);
                    sb.AppendLine("Inner message: " + exception.Message);
                }

                Log(sb.ToString(), priority, severity);
            }
            catch (Exception e)
            {
                Log("failure logging exception: " + e.Message, Priority.Medium, Severity.Warning);
            }
        }

        public void Log(string message, Priority priority, Severity severity)
        {
            try
            {
                // Any exception from DoLog is discarded, so a failing sink loses the message
                // silently rather than disturbing the caller.
                DoLog(message, priority, severity);
            }
            catch
            {
                // do nothing
            }
        }

        protected abstract void DoLog(string message, Priority priority, Severity severity);

        public virtual void Dispose()
        {
        }
    }
}
