using System;
using System.ComponentModel;
using System.Management;
using DeployAgent.Logging;
using DeployAgent.Utils;
using Microsoft.Win32;

namespace DeployAgent.App.SensorLab.Compatibility
{
    /// <summary>
    /// Windows Update must not restart the instrument during a measurement.
    /// </summary>
    public class CompatibilityDisableWindowsUpdateServiceTaskItem : CompatibilityTaskItem
    {
        public CompatibilityDisableWindowsUpdateServiceTaskItem(CompatibilityTask task) : base(task, "Windows update disable", "Disabling Windows Update") { }

        public override void Execute()
        {
            ProcessHelper.RunProcess("sc.exe", "config wuauserv start= disabled");
            try
            {
                ProcessHelper.RunProcess("sc.exe", "stop wuauserv");
            }
            catch (Win32Exception wx) when (wx.NativeErrorCode == 1062)
            {
                // ERROR_SERVICE_NOT_ACTIVE: it was not running
            }
        }
    }

    /// <summary>
    /// Pressing Shift five times on the touch screen must not open the sticky keys dialog.
    /// </summary>
    public class CompatibilityDisableStickyKeysTaskItem : CompatibilityTaskItem
    {
        public CompatibilityDisableStickyKeysTaskItem(CompatibilityTask task) : base(task, "Sticky keys disable", "Disabling sticky keys") { }

        public override void Execute()
        {
            // 506: available, no hotkey, no confirmation; for this user and for new users
            foreach (var root in new[] { Registry.CurrentUser, Registry.Users.OpenSubKey(".DEFAULT", true) })
            {
                using (var key = root.CreateSubKey(@"Control Panel\Accessibility\StickyKeys"))
                {
                    key.SetValue("Flags", "506", RegistryValueKind.String);
                }
            }
        }
    }

    /// <summary>
    /// A crash must not leave an error reporting dialog on the instrument's screen.
    /// </summary>
    public class CompatibilityDisableWindowsErrorReportingTaskItem : CompatibilityTaskItem
    {
        public CompatibilityDisableWindowsErrorReportingTaskItem(CompatibilityTask task) : base(task, "Error reporting disable", "Disabling Windows Error Reporting") { }

        public override void Execute()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\Windows Error Reporting"))
            {
                key.SetValue("Disabled", 1, RegistryValueKind.DWord);
                key.SetValue("DontShowUI", 1, RegistryValueKind.DWord);
            }
        }
    }

    /// <summary>
    /// Makes the keyboard layouts of the supported languages available, US English first.
    /// </summary>
    public class CompatibilityInstallKeyboardLanguagesTaskItem : CompatibilityTaskItem
    {
        // en-US, de-DE, fr-FR, nl-NL, es-ES
        internal static readonly string[] Layouts = { "00000409", "00000407", "0000040c", "00000413", "0000040a" };

        public CompatibilityInstallKeyboardLanguagesTaskItem(CompatibilityTask task) : base(task, "Keyboard languages install", "Installing keyboard languages") { }

        public override void Execute()
        {
            using (var preload = Registry.CurrentUser.CreateSubKey(@"Keyboard Layout\Preload"))
            {
                for (int i = 0; i < Layouts.Length; i++)
                {
                    preload.SetValue((i + 1).ToString(), Layouts[i], RegistryValueKind.String);
                }
            }
        }
    }

    /// <summary>
    /// The instrument's accounts must not be locked out by an expired password.
    /// </summary>
    public class CompatibilityPasswordPolicyTaskItem : CompatibilityTaskItem
    {
        public CompatibilityPasswordPolicyTaskItem(CompatibilityTask task) : base(task, "Password policy", "Setting the password policy") { }

        public override void Execute()
        {
            ProcessHelper.RunProcess("net.exe", "accounts /maxpwage:unlimited");
        }
    }

    /// <summary>
    /// Windows 10 keeps an expiry per account as well: the operator account's password is set
    /// never to expire.
    /// </summary>
    public class CompatibilityPasswordPolicyTaskItemWin10 : CompatibilityTaskItem
    {
        public CompatibilityPasswordPolicyTaskItemWin10(CompatibilityTask task) : base(task, "Password policy Win10", "Setting the password policy") { }

        public override void Execute()
        {
            ProcessHelper.RunProcess("net.exe", "accounts /maxpwage:unlimited");
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_UserAccount WHERE LocalAccount = TRUE AND Name = '" + SensorLabPackage.SENSORLAB_USER + "'"))
            {
                foreach (ManagementObject account in searcher.Get())
                {
                    account["PasswordExpires"] = false;
                    account.Put();
                }
            }
        }
    }

    /// <summary>
    /// Sample times are local times: the clock follows daylight saving time.
    /// </summary>
    public class CompatibilityTimezoneTaskItem : CompatibilityTaskItem
    {
        public CompatibilityTimezoneTaskItem(CompatibilityTask task) : base(task, "Timezone", "Checking the time zone") { }

        public override void Execute()
        {
            Logger.Instance.Log("Time zone: " + TimeZoneInfo.Local.Id, Priority.Low, Severity.Information);
            using (var key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\TimeZoneInformation"))
            {
                key.SetValue("DynamicDaylightTimeDisabled", 0, RegistryValueKind.DWord);
            }
        }
    }
}
