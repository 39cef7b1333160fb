using System;
using System.Collections;
using System.Configuration.Install;

namespace Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions
{
    /// <summary>
    ///     A custom action that audits the installer cache.
    /// </summary>
    /// <remarks>
    ///     The cache is audited at diffferent stages of the installation process, well at least doumented ones.
    ///     
    /// REQUIRES STATE:
    /// -
    /// </remarks>
    public sealed class CustomActionAuditCache : CustomAction
    {
        /// <summary>
        ///     The constructor for this type.
        /// </summary>
        /// <param name="installer">
        ///     The installer that spawns this.
        /// </param>
        public CustomActionAuditCache(Installer installer)
            : base(installer, "AuditCache", "Audits the cache.", false)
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
            if (state == null)
            {
                throw new System.InvalidOperationException("state not set");
            }

            if (state.Count == 0)
            {
                throw new System.InvalidOperationException("no state available");
            }

            return base.OnShouldExecute(state);
        }

        /// <summary>
        ///     Runs the executable.
        /// </summary>
        protected sealed override void OnExecute(IDictionary state)
        {
            // State null or empty was already rejected in OnShouldExecute, so Count here is at
            // least one.
            Log("Cache: {0} items", state.Count);

            foreach (object key in state.Keys)
            {
                object val = state[key];

                // Keys are upper-cased only for display; values are written as they are, including
                // null.
                Log("\t\t\t{0} = {1}", key.ToString().ToUpper(), val);
            }

            Log("End cache.");
        }
    }
}
