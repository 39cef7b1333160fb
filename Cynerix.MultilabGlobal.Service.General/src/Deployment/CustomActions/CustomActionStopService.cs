namespace Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions
{
    using System;
    using System.Collections;
    using System.Configuration.Install;
    using System.ServiceProcess;

    using Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions.Base;

    /// <remarks />
    public sealed class CustomActionStopService : CustomActionServiceInstallerAware
    {
        /// <remarks />
        public CustomActionStopService(Installer installer, ServiceInstaller serviceInstaller)
            : base(installer, serviceInstaller, "StopService", "Stops a service.", false)
        {
        }

        /// <remarks />
        protected sealed override bool OnShouldExecute(IDictionary state)
        {
            /*
             * Verify conditions for stoping
             */
            Log("Can we stop?");
            // Reading Status throws if the service is not installed; that is also reported as a
            // skip.
            ServiceController controller = new ServiceController(ServiceInstaller.ServiceName);
            ServiceControllerStatus status = controller.Status;
            // Any state other than Running, including stopped or stop pending, counts as a skip
            // rather than a failure.
            if (status != ServiceControllerStatus.Running)
            {
                throw new InvalidOperationException(string.Format("Unable to stop service because it is not in the 'running' state: {0} [state = {1}]", ServiceInstaller.ServiceName, status.ToString()));
            }
            return base.OnShouldExecute(state);
        }

        /// <remarks />
        protected sealed override void OnExecute(IDictionary state)
        {
            Log("Start of stopping");

            /*
             * Stop service
             */
            ServiceController controller = new ServiceController(ServiceInstaller.ServiceName);
            // Stop only sends the request and returns without waiting for the Stopped state.
            controller.Stop(); 
            controller.Close();

            Log("End of stopping");
        }
    }
}
