using System;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;

namespace DeployAgent.Utils.Windows.Forms
{
    public class WinFormsErrorHandler : IErrorHandler
    {
        private string m_applicationTitle;

        #region -------- Contstructors -------

        /// <summary>
        /// Constructs the FormsErrorHandler with the given applicationTitle
        /// </summary>
        /// <param name="applicationTitle">Title of the application</param>
        public WinFormsErrorHandler(string applicationTitle)
        {
            // A null title falls back to a generic caption for the dialog box.
            m_applicationTitle = applicationTitle ?? "Unhandled application exception";
        }

        #endregion

        #region IErrorHanderService Members

        /// <summary>
        /// Provides all common error handling got unintendend exceptions in the application
        /// </summary>
        /// <param name="callerThread">The thread that caused the exception to happen</param>
        /// <param name="sender">The object that triggered the exception to be thrown</param>
        /// <param name="exception">Actual exception that was thrown</param>
        /// <param name="debug">Whether this is just a debug purpose exception</param>
        /// <returns>
        ///     True if exception has been handled by this object
        /// </returns>
        public virtual bool HandleException(Thread callerThread, object sender, Exception exception, bool debug)
        {          
            StringBuilder logMessage = new StringBuilder();
            logMessage.AppendLine(string.Format("Exception message: {0}.\r\n\r\nAn unhandled exception occured and might harm the application. \r\nHow do you wish to proceed ?\r\n\r\n    Abort        terminates the application\r\n    Retry        restarts the application\r\n    Ignore       ignores the exception", exception.Message));
            // The exception type and stack trace are added only in debug mode.
            if (debug)
                logMessage.AppendLine(string.Format("\r\n\r\nAdditional Info -->\r\nException type = {0}.\r\nException stacktrace:\r\n\r\n{1}\r\n\r\n", exception.GetType().FullName, exception.StackTrace));
                        
            // This blocks until the user answers. Abort and Retry end the process, so the method
            // only returns after Ignore.
            switch(MessageBox.Show(null, logMessage.ToString(), m_applicationTitle, 
                MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error))
            {
                case DialogResult.Abort:
                    // Exit code -1 marks an abort and -2 marks a restart, so the two can be told
                    // apart.
                    Environment.Exit(-1);
                    break;
                case DialogResult.Retry:
                    Application.Restart();
                    // Instructs the application to exit
                    Environment.Exit(-2);
                    break;
                case DialogResult.Ignore:
                    break;                
            }
            // The exception is always reported as handled, even when the user chose Ignore.
            return true;
            
            
        }

        #endregion
    }
}
