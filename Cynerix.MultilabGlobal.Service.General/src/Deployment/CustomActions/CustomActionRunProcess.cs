using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Management;
using System.Diagnostics;

using System.Configuration.Install;


namespace Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions
{
    /// <summary>
    ///     Executable custom action.
    /// </summary>
    /// <remarks>
    ///     Differs from <c>CustomActionStartProcess</c> in that it waits for the spawned process to terminate.
    /// </remarks>
    /// <seealso cref="CustomActionStartProcess"/>
    public sealed class CustomActionRunProcess  : CustomAction 
    {
        /// <summary>
        ///     The path to the process to start.
        /// </summary>
        private string _processPath;

        /// <summary>
        ///     The commandline to the process at start.
        /// </summary>
        private string _processCommandline;

        /// <summary>
        ///     The constructor for this type.
        /// </summary>
        /// <param name="installer">
        ///     The installer that spawns this.
        /// </param>
        /// <param name="processPath">
        ///     The path to the process to start.
        /// </param>
        /// <param name="processCommandline">
        ///     The commandline to the process at start.
        /// </param>
        public CustomActionRunProcess(Installer installer, string processPath, string processCommandline)
            : base(installer, "RunProcess", "Runs a process.", false)
        {
            ProcessPath = processPath;
            ProcessCommandline = processCommandline;

        }

        /// <summary>
        ///     Ensures pre-requisities are satisfied.
        /// </summary>
        /// <returns>
        ///     The result of super.
        /// </returns>
        /// <returns>
        ///     Whether this custom action should execute.
        /// </returns>
        protected sealed override bool OnShouldExecute(IDictionary state)
        {
            // A missing executable stops the action before any process is started.
            if (!File.Exists(ProcessPath))
            {
                throw new System.InvalidOperationException(string.Format("the process is not found: {0}", ProcessPath));
            }

            return base.OnShouldExecute(state);
        }

        /// <summary>
        ///     Runs the executable.
        /// </summary>
        protected sealed override void OnExecute(IDictionary state)
        {
            ProcessStartInfo info = new ProcessStartInfo();
            // UseShellExecute lets the path be opened through the shell, as if started from
            // Explorer.
            info.UseShellExecute = true;
            info.FileName = ProcessPath;
            info.Arguments = ProcessCommandline;

            Log("Starting .. process {0} with args: {1}", ProcessPath, ProcessCommandline);

            Process process = null;

            try
            {
                process = Process.Start(info);

                Log("Process running ..");
            }
            catch (System.Exception e)
            {               
                // The user sees a warning box, and the exception is rethrown so the caller still
                // sees the failure.
                PromptWarning(string.Format("Failed to start {0}. Custom action skipped.\r\n\r\nDetails:\r\nPath = {1}\r\nCommandline = {2}\r\nFailure = {3} [{4}]",
                        Path.GetFileName(ProcessPath),
                        ProcessPath,
                        ProcessCommandline,
                        e.Message,
                        e.GetType().FullName));

                throw;
            }

            /*
             * Hang for the process.
             */
            try
            {
                // Polling with DoEvents keeps the installer window responsive while this waits; it
                // checks every 500 ms.
                while (!process.HasExited)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(500);
                }
            }
            catch (System.Exception e)
            {
                PromptWarning(string.Format("Failed to monitor {0}. Custom action aborted.\r\n\r\nDetails:\r\nPath = {1}\r\nCommandline = {2}\r\nFailure = {3} [{4}]",
                    Path.GetFileName(ProcessPath),
                    ProcessPath,
                    ProcessCommandline,
                    e.Message,
                    e.GetType().FullName));

                throw;
            }

            Log("Process terminated.");

            /*
             * Collect process (or else the install directory will still be busy)
             */
            process.Dispose();
            process = null;

        }

        private void PromptWarning(string warning)
        {
            MessageBox.Show(warning, string.Format("Custom Action Warning: {0}", Name), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        ///     Gets/sets the path to the process to start.
        /// </summary>
        public string ProcessPath
        {
            get
            {
                return _processPath;
            }
            set
            {
                // Null is rejected here, but an empty command line is allowed.
                if (value == null)
                {
                    throw new ArgumentNullException("process path");
                }

                _processPath = value;
            }
        }

        /// <summary>
        ///     Gets/Sets the commandline of the process at start.
        /// </summary>
        public string ProcessCommandline
        {
            get
            {
                return _processCommandline;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("process commandline");
                }

                _processCommandline = value;
            }
        }
    }
}
