using System;
using System.IO;
using DeployAgent.Logging;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace DeployAgent.App.SensorLab.Compatibility
{
    public class CompatibilityVerifyDotnet4InstalledTaskItem : CompatibilityTaskItem
    {
        public CompatibilityVerifyDotnet4InstalledTaskItem(CompatibilityTask task) : base(task, "Check dotnet", "Checking installed .NET Framework versions") { }

        /// <summary>
        /// Checks the CLR this agent runs on: it must be v4.0.
        /// </summary>
        public override void Execute()
        {
            var version = Environment.Version;
            if (version.Major != 4 || version.Minor != 0)
            {
                throw new PlatformNotSupportedException(@"CLR v" + version.ToString() + @" is not supported. Please install v4.0.*");
            }
        }
    }

    /// <summary>
    /// The service keeps its data in a local SQL Server 2012 Express.
    /// </summary>
    public class CompatibilityVerifySqlExpress2012InstalledTaskItem : CompatibilityTaskItem
    {
        public CompatibilityVerifySqlExpress2012InstalledTaskItem(CompatibilityTask task) : base(task, "Check SQL Express 2012", "Checking SQL Server Express 2012") { }

        public override void Execute()
        {
            if (ProductManager.FindProductsByDisplayName(SensorLabPackage.SQL_Server_PROG + " 2012").Count == 0)
            {
                throw new InvalidOperationException(SensorLabPackage.SQL_Server_PROG + " 2012 is not installed");
            }
        }
    }

    /// <summary>
    /// Logs whether the instrument's graphics driver is installed; its absence does not stop the
    /// deployment.
    /// </summary>
    public class CompatibilityVerifyInstalledTaskItem : CompatibilityTaskItem
    {
        public CompatibilityVerifyInstalledTaskItem(CompatibilityTask task) : base(task, "Verify installed", "Verifying installed drivers") { }

        public override void Execute()
        {
            bool installed = ProductManager.FindProductsByDisplayName(SensorLabPackage.VGA_PROG).Count > 0;
            Logger.Instance.Log(SensorLabPackage.VGA_PROG + (installed ? " installed" : " not installed"),
                                Priority.Medium, installed ? Severity.Information : Severity.Warning);
        }
    }

    /// <summary>
    /// Checks that the package holds the setups before anything is uninstalled.
    /// </summary>
    public class CompatibilityValidateInstallingTaskItem : CompatibilityTaskItem
    {
        public CompatibilityValidateInstallingTaskItem(CompatibilityTask task) : base(task, "Validate installing", "Validating the package") { }

        public override void Execute()
        {
            foreach (var setup in new[] { SensorLabPackage.MLG_SERVICE_MSI, SensorLabPackage.MLG_CLIENT_MSI })
            {
                string path = Path.Combine(Task.Package.IncludeFolder, setup);
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("The package does not hold " + setup, path);
                }
            }
        }
    }
}
