#region Using Directives

using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

#endregion Using Directives

namespace Cynerix.iM2.Logging
{
    /// <summary>
    /// Write trace information to the console window.
    /// </summary>
    [ConfigurationElementType(typeof(Microsoft.Practices.EnterpriseLibrary.Logging.Configuration.CustomTraceListenerData))]
    public class ConsoleTraceListener : CustomTraceListener
    {
        /// <summary>
        /// Format data and write it.
        /// </summary>
        /// <remarks>
        /// Only data of type <see cref="LogEntry"/> is able to format. Otherwise the data's
        /// string representation is generated using the <see cref="object.ToString"/> method.
        /// </remarks>
        /// <param name="eventCache">Event cache.</param>
        /// <param name="source">Source name.</param>
        /// <param name="eventType">Event type.</param>
        /// <param name="id">Event id.</param>
        /// <param name="data">Event data.</param>
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            // Only a LogEntry that has a configured formatter gets formatted; anything else, and
            // an unformatted LogEntry, is written through ToString.
            if (data is LogEntry)
            {
                if (Formatter != null)
                {
                    WriteLine(Formatter.Format(data as LogEntry));
                    return;
                }
            }
            // A null data argument throws here.
            WriteLine(data.ToString());
        }

        /// <summary>
        /// Writes the provided message to the output stream.
        /// </summary>
        /// <param name="message">Message to write.</param>
        public override void Write(string message)
        {
            // Goes straight to the process console, so nothing is shown when the host has no
            // console attached.
            System.Console.Write(message);
        }

        /// <summary>
        /// Writes the provided message to the output stream and terminates the line.
        /// </summary>
        /// <param name="message">Message to write.</param>
        public override void WriteLine(string message)
        {
            System.Console.WriteLine(message);
        }
    }
}
