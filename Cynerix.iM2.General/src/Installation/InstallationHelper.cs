/*
 * Formats an exception, including its aggregated and inner exceptions, into a multi-line text
 * block used for trace output, event log entries and the installer's error dialogs. The
 * two-argument form places a caller's message line ahead of the block that the one-argument form
 * builds recursively.
 */
using System;
using Microsoft.Win32;
using System.Configuration.Install;
using System.Text;

namespace Cynerix.iM2.General.Installation
{
    /// <summary>
    /// Configuration helper
    /// </summary>
    internal static class InstallationHelper
    {
        internal static string BuildExceptionDetails(string message, Exception error)
        {
            StringBuilder value = new StringBuilder();
            value.AppendLine(message);
            value.AppendLine(BuildExceptionDetails(error));
            return value.ToString();
        }

        /// <summary>
        /// Each block starts with a &lt;details&gt; line, then Type= and Message= lines; error must
        /// not be null.
        /// </summary>
        internal static string BuildExceptionDetails(Exception error)
        {
            StringBuilder value = new StringBuilder();
            value.AppendLine("<details>");
            value.AppendLine(string.Format("Type={0}", error.GetType().FullName));
            value.AppendLine(string.Format("Message={0}", error.Message));
            // An AggregateException gets one nested block per collected exception under an
            // <aggregate errors> marker.
            if (error is AggregateException)
            {
                AggregateException aggregate = (AggregateException)error;
                System.Collections.ObjectModel.ReadOnlyCollection<Exception> errors= aggregate.ReadOnlyExceptions;
                value.AppendLine("<aggregate errors>");
                foreach (Exception item in errors)
                {
                    value.AppendLine(InstallationHelper.BuildExceptionDetails(item));
                }
            }
            if (error.InnerException!=null)
            {
                value.AppendLine("<inner errors>");
                Exception innerError = error;
                // Walks the whole InnerException chain, rendering each link through this same
                // method.
                while ((innerError = innerError.InnerException) != null)
                {
                    value.AppendLine(InstallationHelper.BuildExceptionDetails(innerError));
                }
            }
            return value.ToString();
        }

    }
}
