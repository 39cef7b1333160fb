using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using Cynerix.iM2.General.Installation;
using Cynerix.iM2.General.Installation.CustomActions;
using Cynerix.iM2.General.Utils;
using Xunit;

namespace Cynerix.iM2.General.Tests
{
    /// <summary>
    /// Mono's Installer does not raise the On* events, so the test installer raises OnAfterInstall
    /// itself, as the installer host would after Install.
    /// </summary>
    public class InstallationTests
    {
        /// <summary>
        /// Exposes the protected OnAfterInstall so the test can play the installer host.
        /// </summary>
        private class HostedInstaller : ExtendedInstaller
        {
            public void RaiseAfterInstall(IDictionary session) { OnAfterInstall(session); }
        }

        private class RecordingLogger : InstallationLogger
        {
            public readonly List<string> Lines = new List<string>();
            /// <summary>
            /// The lock guards the list for loggers called from several threads.
            /// </summary>
            protected override void OnLog(string message) { lock (Lines) Lines.Add(message); }
            protected override void OnLog(string message, Exception exception) { lock (Lines) Lines.Add(message + " " + exception.Message); }
        }

        /// <summary>
        /// A failure of this Verbose action is only logged, tagged "[Verbose]". The following
        /// actions still run.
        /// </summary>
        [CustomAction(Severity = CustomActionSeverity.Verbose)]
        private class FailingAction : CustomAction
        {
            public FailingAction(Installer installer) : base(installer) { }
            public override bool OnAfterInstall(IDictionary session) { throw new IOException("disk gone"); }
        }

        [Fact]
        public void After_install_runs_the_custom_actions_and_the_firewall_action_authorizes_the_exe()
        {
            var rules = Path.GetTempFileName();
            // The firewall stub writes each rule as one tab-separated line in this file.
            Environment.SetEnvironmentVariable("NETFW_STUB_FILE", rules);
            var logger = new RecordingLogger();
            InstallationLogger.Instance = logger;
            var exe = "/opt/mlg/service.exe";
            // Mono's InstallContext keeps a leading '/' in the key and lowercases the value, so the argument is bare and lowercase.
            var installer = new HostedInstaller { Context = new InstallContext(null, new[] { "assemblypath=" + exe }) };
            installer.CustomActions.Add(new FailingAction(installer));
            installer.CustomActions.Add(new FirewallExecutablePermissionsAction());
            installer.CustomActions.Add(new FirewallRemoteDesktopPermissionsAction());
            var session = new Hashtable();

            // Install stores "assemblypath" in the session. The after-install actions read it from
            // there, so the order matters.
            installer.Install(session);
            installer.RaiseAfterInstall(session);

            Assert.Equal(exe, session["assemblypath"]);
            // The action's exception message ends the log line, and the next action still reports
            // "executed".
            Assert.Contains("OnAfterInstall: FailingAction failure [Verbose] disk gone", logger.Lines);
            Assert.Contains("OnAfterInstall: FirewallExecutablePermissionsAction executed", logger.Lines);
            // One line for the exe rule, and one for the remote desktop port, 3389/TCP.
            Assert.Equal(new[]
            {
                "application\t" + exe + "\tservice.exe\tNET_FW_SCOPE_ALL\tNET_FW_IP_VERSION_ANY\tTrue",
                "port\t3389/NET_FW_IP_PROTOCOL_TCP\tPort 3389\tNET_FW_SCOPE_ALL\tNET_FW_IP_VERSION_ANY\tTrue",
            }, File.ReadAllLines(rules));
        }

        [Fact]
        public void A_unique_firewall_rule_replaces_the_rule_of_the_same_name()
        {
            var rules = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("NETFW_STUB_FILE", rules);
            // "TCP" and "UDP" are stored as protocol numbers 6 and 17.
            Firewall.CreateUniqueFirewallRule("Port 502", "502", true, "TCP", true);
            Firewall.CreateUniqueFirewallRule("Port 503", "503", true, "UDP", true);
            // The same name again removes the first "Port 502" rule. The new one is appended after
            // "Port 503".
            Firewall.CreateUniqueFirewallRule("Port 502", "502,1502", true, "TCP", true);

            Assert.Equal(new[]
            {
                "rule\tPort 503\t17\t503\tNET_FW_RULE_DIR_IN\tNET_FW_ACTION_ALLOW\tTrue",
                "rule\tPort 502\t6\t502,1502\tNET_FW_RULE_DIR_IN\tNET_FW_ACTION_ALLOW\tTrue",
            }, File.ReadAllLines(rules));
        }

        [Theory]
        [InlineData("/l*v", WindowsInstallerLogOptions.Wildcard | WindowsInstallerLogOptions.VerboseOutput)]
        [InlineData("/liwe", WindowsInstallerLogOptions.StatusMessages | WindowsInstallerLogOptions.NonFatalWarnings | WindowsInstallerLogOptions.AllErrorMessages)]
        [InlineData("/L*v", WindowsInstallerLogOptions.None)]
        public void Log_options_follow_the_msiexec_switch(string argument, WindowsInstallerLogOptions expected)
        {
            Assert.Equal(expected, WindowsInstallerOptions.ParseLogOptions(new[] { "msiexec", "/i", argument, "x.log" }));
        }
    }
}
