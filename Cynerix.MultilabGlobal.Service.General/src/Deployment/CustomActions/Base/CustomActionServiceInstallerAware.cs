using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions.Base
{
    /// <summary>
    ///     Base type for custom actions that are service installer – aware.
    /// </summary>
    /// <remarks>
    ///     Enables the custom action to act upon the current service installer.
    /// </remarks>
    public abstract class CustomActionServiceInstallerAware : CustomAction
    {
        /// <summary>
        ///     The service installer to report.
        /// </summary>
        private ServiceInstaller _serviceInstaller;

        /// <summary>
        ///     The constructor for this type.
        /// </summary>
        /// <param name="installer">
        ///     The installer that spawns this.
        /// </param>
        protected CustomActionServiceInstallerAware(Installer installer, ServiceInstaller serviceInstaller, string name, string description, bool critical)
            : base(installer, name, description, critical)
        {
            ServiceInstaller = serviceInstaller;
        }

        /// <summary>
        ///     Gets/Sets the service installer to report.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ServiceInstaller ServiceInstaller
        {
            set
            {
                // Null is rejected here, so subclasses may use ServiceInstaller without a null
                // check.
                if (value == null)
                {
                    throw new System.ArgumentNullException("service installer");
                }

                _serviceInstaller = value;
            }
            get
            {
                return _serviceInstaller;
            }
        }

    }
}
