using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DeployAgent.App.SensorLab.Compatibility;
using DeployAgent.Utils;
using Microsoft.Win32;

namespace DeployAgent.App.SensorLab.CleanResources
{
    /// <summary>
    /// Removes the installers copied by CopyInstallers.
    /// </summary>
    public class CleanResourcesDeleteTmpInstallFolderTaskItem : CleanResourcesTaskItem
    {
        public CleanResourcesDeleteTmpInstallFolderTaskItem(CleanResourcesTask task) : base(task, "Installers delete", "Deleting the installers from hard disk") { }

        public override void Execute()
        {
            if (Directory.Exists(SensorLabPackage.DIR_INSTALLERS))
            {
                FolderHelper.TryMakeReadWritable(SensorLabPackage.DIR_INSTALLERS, true);
                Directory.Delete(SensorLabPackage.DIR_INSTALLERS, true);
            }
        }
    }

    /// <summary>
    /// Keeps this agent, with its package, as the zip that a failing later agent offers to run.
    /// </summary>
    public class CleanResourcesZipDeployAgentTaskItem : CleanResourcesTaskItem
    {
        public CleanResourcesZipDeployAgentTaskItem(CleanResourcesTask task) : base(task, "Deploy agent zip", "Saving the deploy agent") { }

        public override void Execute()
        {
            FolderHelper.TryDeleteFile(SensorLabPackage.DEPLOY_AGENT_ZIP);
            ZipHelper.ZipFiles(Application.StartupPath, SensorLabPackage.DEPLOY_AGENT_ZIP, null);
        }
    }

    /// <summary>
    /// Records the deployed version in System.xml; the next deployment compares against it.
    /// </summary>
    public class CleanResourcesSaveVersionInfo : CleanResourcesTaskItem
    {
        public CleanResourcesSaveVersionInfo(CleanResourcesTask task) : base(task, "Version save", "Saving the version information") { }

        public override void Execute()
        {
            Task.Package.Properties.MLGVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            Task.Package.Properties.Save(SensorLabPackage.PATH_SYSTEM_PROPERTIES);
        }
    }

    /// <summary>
    /// Locks the instrument again (the inverse of Make unfinal): the client becomes the shell.
    /// </summary>
    public class CleanResourcesMakeFinalTaskItem : CleanResourcesTaskItem
    {
        public CleanResourcesMakeFinalTaskItem(CleanResourcesTask task) : base(task, "Make final", "Locking the instrument") { }

        public override void Execute()
        {
            using (var winlogon = Registry.LocalMachine.CreateSubKey(CompatibilityMakeUnfinalTaskItem.WINLOGON))
            {
                winlogon.SetValue("Shell", Path.Combine(SensorLabPackage.DIR_CLIENT, SensorLabPackage.MLG_CLIENT_EXE), RegistryValueKind.String);
            }
        }
    }

    /// <summary>
    /// Locks the instrument again on Windows 10 by switching Shell Launcher on.
    /// </summary>
    public class CleanResourcesMakeFinalWin10TaskItem : CleanResourcesTaskItem
    {
        public CleanResourcesMakeFinalWin10TaskItem(CleanResourcesTask task) : base(task, "Make final Win10", "Locking the instrument") { }

        public override void Execute()
        {
            new ShellLauncherHelper().Enable();
        }
    }
}
