using Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions.Base;
using System;
using System.Collections;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions
{
    /// <summary>
    ///     A custom action that starts the installed service.
    /// </summary>
    public sealed class CustomActionRunService : CustomActionServiceInstallerAware
    {

        /// <summary>
        ///     The constructor for this type.
        /// </summary>
        /// <param name="installer">
        ///     The installer that spawns this.
        /// </param>
        /// <param name="serviceInstaller">
        ///     The service installer to report.
        /// </param>
        public CustomActionRunService(Installer installer, ServiceInstaller serviceInstaller)
            : base(installer, serviceInstaller, "RunService", "Runs a service.", false)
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
            // The service must already be installed under this name; reading Status on an unknown
            // service throws.
            ServiceController controller = new ServiceController(ServiceInstaller.ServiceName);

            ServiceControllerStatus status = controller.Status;

            // Only a stopped service can be started; any other state, including StartPending, ends
            // the action with an exception.
            if(status != ServiceControllerStatus.Stopped)
            {
                throw new System.InvalidOperationException(string.Format("Unable to start service because it is not in the 'stopped' state: {0} [state = {1}]", ServiceInstaller.ServiceName, status.ToString()));
            }

            return base.OnShouldExecute(state);
        }

        /// <summary>
        ///     Starts the service.
        /// </summary>
        protected sealed override void OnExecute(IDictionary state)
        {
            ServiceController controller = new ServiceController(ServiceInstaller.ServiceName);

            // Start only requests the start and does not wait for the Running state.
            controller.Start();
        }
    }
}
