using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration.Install;

namespace Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions
{
    /// <summary>
    ///     A custom action that audits the installer's parameters.
    /// </summary>
    public sealed class CustomActionAuditParameters : CustomAction
    {
        /// <summary>
        ///     The constructor for this type.
        /// </summary>
        /// <param name="installer">
        ///     The installer that spawns this.
        /// </param>
        public CustomActionAuditParameters(Installer installer)
            : base(installer, "AuditParameters", "Audits the parameters.", false)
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
            // An installer without parameters throws rather than skipping, so this action needs at
            // least one parameter to run.
            if (Installer.Context.Parameters.Count == 0)
            {
                throw new System.InvalidOperationException("no parameters available");
            }

            return base.OnShouldExecute(state);
        }

        /// <summary>
        ///     Runs the executable.
        /// </summary>
        protected sealed override void OnExecute(IDictionary state)
        {
            Log("Parameters: {0} items", Installer.Context.Parameters.Count);

            // StringDictionary keys come back lower-cased, so upper-casing them gives a uniform
            // log.
            StringDictionary parameters = Installer.Context.Parameters;

            foreach(string key in parameters.Keys)
            {
                string val = parameters[key];

                Log("\t\t\t{0} = {1}", key.ToUpper(), val);
            }

            Log("End parameters.");
        }
    }
}
