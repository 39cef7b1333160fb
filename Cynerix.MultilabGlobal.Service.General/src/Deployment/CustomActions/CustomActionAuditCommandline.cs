using System;
using System.Collections;
using System.Configuration.Install;

namespace Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions
{
    /// <summary>
    ///     A custom action that audits the installer's commandline
    /// </summary>
    public sealed class CustomActionAuditCommandline : CustomAction
    {
        /// <summary>
        ///     The constructor for this type.
        /// </summary>
        /// <param name="installer">
        ///     The installer that spawns this.
        /// </param>
        public CustomActionAuditCommandline(Installer installer)
            : base(installer, "AuditCommandline", "Audits the commandline.", false)
        {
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
            // Environment.CommandLine holds at least the program path, so this check fails only in
            // unusual hosts.
            if(string.IsNullOrEmpty(Environment.CommandLine))
            {
                throw new System.InvalidOperationException("no commandline specified");
            }

            return base.OnShouldExecute(state);
        }

        /// <summary>
        ///     Runs the executable.
        /// </summary>
        protected sealed override void OnExecute(IDictionary state)
        {
            // The first element is the executable path, so the logged count includes it.
            string[] args = Environment.GetCommandLineArgs();

            Log("Commandline: {0} items", args.Length);

            foreach(string item in args)
            {
                Log("\t\t\t{0}", item);
            }

            Log("End Commandline.");
        }
    }
}
