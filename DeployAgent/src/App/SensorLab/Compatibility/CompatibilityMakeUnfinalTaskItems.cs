using System;
using System.Linq;
using DeployAgent.Logging;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Microsoft.Win32;

namespace DeployAgent.App.SensorLab.Compatibility
{
    /// <summary>
    /// On Windows 10 the TwinCAT install steps are skipped, so TwinCAT must come installed.
    /// </summary>
    public class CompatibilityWindowsTwinCatTaskItem : CompatibilityTaskItem
    {
        public CompatibilityWindowsTwinCatTaskItem(CompatibilityTask task) : base(task, "Windows TwinCAT compatibility", "Checking TwinCAT against the Windows version") { }

        public override void Execute()
        {
            if (OSHelper.IsWindows10() && !ProductManager.FindProducts().Any(p => string.Equals(SensorLabPackage.TWINCAT_PROG, p.DisplayName, StringComparison.OrdinalIgnoreCase)))
            {
                throw new InvalidOperationException("TwinCAT is not installed. On Windows 10 TwinCAT must be installed before the deployment.");
            }
        }
    }

    /// <summary>
    /// A final (locked) instrument starts the client instead of the Windows shell. Unfinal puts
    /// explorer back as the shell and reboots, so the deployment goes on in a normal desktop.
    /// </summary>
    public class CompatibilityMakeUnfinalTaskItem : CompatibilityTaskItem
    {
        internal const string WINLOGON = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon";
        internal const string EXPLORER = "explorer.exe";

        public CompatibilityMakeUnfinalTaskItem(CompatibilityTask task) : base(task, "Make unfinal", "Unlocking the instrument") { }

        public override void Execute()
        {
            using (var winlogon = Registry.LocalMachine.CreateSubKey(WINLOGON))
            {
                var shell = winlogon.GetValue("Shell", EXPLORER).ToString();
                if (string.Equals(shell, EXPLORER, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                Logger.Instance.Log("Shell '" + shell + "' replaced by " + EXPLORER, Priority.Medium, Severity.Information);
                winlogon.SetValue("Shell", EXPLORER, RegistryValueKind.String);
            }
            Task.Package.RebootAndContinue(CompatibilityMakeUnfinalEndTaskItem.NAME);
        }
    }

    /// <summary>
    /// Windows 10 locks the instrument with Shell Launcher; unfinal switches it off and reboots.
    /// </summary>
    public class CompatibilityMakeUnfinalWin10TaskItem : CompatibilityTaskItem
    {
        public CompatibilityMakeUnfinalWin10TaskItem(CompatibilityTask task) : base(task, "Make unfinal Win10", "Unlocking the instrument") { }

        public override void Execute()
        {
            var shellLauncher = new ShellLauncherHelper();
            if (shellLauncher.IsEnabled())
            {
                shellLauncher.Disable();
                Task.Package.RebootAndContinue(CompatibilityMakeUnfinalEndTaskItem.NAME);
            }
        }
    }

    /// <summary>
    /// Empty step: where the deployment resumes after the unfinal reboot.
    /// </summary>
    public class CompatibilityMakeUnfinalEndTaskItem : CompatibilityTaskItem
    {
        internal const string NAME = "Make unfinal end";

        public CompatibilityMakeUnfinalEndTaskItem(CompatibilityTask task) : base(task, NAME, "Instrument unlocked") { }

        public override void Execute()
        {
        }
    }
}
