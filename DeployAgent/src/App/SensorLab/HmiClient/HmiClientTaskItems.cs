using System;
using System.ComponentModel;
using System.IO;
using DeployAgent.Logging;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace DeployAgent.App.SensorLab.HmiClient
{
    public class HmiClientVerifyDotnet4InstalledTaskItem : HmiClientTaskItem
    {
        public HmiClientVerifyDotnet4InstalledTaskItem(HmiClientTask task) : base(task, "HMI Check dotnet", "Checking installed .NET Framework versions") { }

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
    /// Ends the running client before the install; a failure is only logged.
    /// </summary>
    public class HmiClientKillClientTaskItem : HmiClientTaskItem
    {
        public HmiClientKillClientTaskItem(HmiClientTask task) : base(task, "HMI Client kill", "Shutting down the client") { }

        public override void Execute()
        {
            try
            {
                ProcessHelper.KillProcess(SensorLabPackage.MLG_HMI_CLIENT_EXE);
            }
            catch (Exception exception)
            {
                Logger.Instance.Log("Failed to kill client.", exception, Priority.Low, Severity.Warning);
            }
        }
    }

    /// <summary>
    /// Installs the HMI client MSI from the package include folder and checks that the product is
    /// registered afterwards.
    /// </summary>
    public class HmiClientInstallClientTaskItem : HmiClientTaskItem
    {
        public HmiClientInstallClientTaskItem(HmiClientTask task) : base(task, "HMI Client installation", "Installing the client") { }

        public override void Execute()
        {
            string productName = SensorLabPackage.MLG_HMI_CLIENT_PRODUCT;
            string setupSource = Path.Combine(Task.Package.IncludeFolder, SensorLabPackage.MLG_HMI_CLIENT_MSI);
            if (!File.Exists(setupSource))
            {
                throw new FileNotFoundException(string.Format("The setup for {0} cannot be found", productName), setupSource);
            }

            try
            {
                ProcessHelper.RunProcess("msiexec.exe", string.Format("/i \"{0}\" /qb", setupSource));
            }
            catch (Win32Exception wx)
            {
                // 1641 (reboot started) and 3010 (reboot required) count as success.
                if (wx.NativeErrorCode != 1641 && wx.NativeErrorCode != 3010)
                {
                    throw new Win32Exception(wx.NativeErrorCode, string.Format("Failure installing {0}: exit code = {1}: {2}", productName, wx.NativeErrorCode, wx.Message));
                }
            }
            catch (Exception ex)
            {
                throw new IOException(string.Format("Failure installing {0}: {1}", productName, ex.Message), ex);
            }

            if (ProductManager.FindProductsByDisplayName(productName).Count == 0)
            {
                throw new InvalidOperationException(string.Format("{0} did not get installed correctly", productName));
            }
        }
    }
}
