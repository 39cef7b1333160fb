using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace DeployAgent.Tests
{
    /// <summary>
    /// Runs DeployAgent.exe as its user does, under the current display: from a copy of its build folder with a
    /// package beside it (Include\SensorLab), on a machine made of a Mono registry folder, with the Windows tools
    /// stand-ins first on PATH. Dialogs are answered with Return through xdotool. Exit codes keep their low byte.
    /// </summary>
    public class DeployAgentTests : IDisposable
    {
        const string RemoteClientMsi = "Cynerix.MultilabGlobal.Wpf.RemoteClient.Setup.msi";
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own machine folder,
        /// and Dispose removes it.
        /// </summary>
        readonly string _machine = Path.Combine(Path.GetTempPath(), "DeployAgent.Tests." + Guid.NewGuid().ToString("N"));
        readonly string _agent;

        public DeployAgentTests()
        {
            _agent = Path.Combine(_machine, "agent");
            string source = Folder("AgentFolder");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // This drops the source folder and its separator and keeps the path below it, so
                // source/x/y.dll becomes x/y.dll.
                string target = Path.Combine(_agent, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // The package folder exists even with no setup in it, which is the case the
            // failing-task test runs.
            Directory.CreateDirectory(Path.Combine(_agent, "Include", "SensorLab"));
        }

        public void Dispose()
        {
            Directory.Delete(_machine, true);
        }

        /// <summary>
        /// The Windows drive becomes a folder named "c:". The log lands below the agent's folder,
        /// while RemoteClientConnections.json lands below the machine folder.
        /// </summary>
        string LogFile => Path.Combine(_agent, "c:", "MLG", "deploy", "DeployAgent.log");
        string Log => File.ReadAllText(LogFile);
        string Calls => File.ReadAllText(Path.Combine(_machine, "tools", "calls.log"));

        static string Folder(string name)
        {
            // Single throws when the build did not set exactly one metadata entry of that key.
            return Path.GetFullPath(typeof(DeployAgentTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == name).Value);
        }

        void AddToPackage(string msi)
        {
            File.Copy(Path.Combine(Bin, "Packages", msi), Path.Combine(_agent, "Include", "SensorLab", msi));
        }

        /// <summary>Installs a setup the machine has before the deployment, with the msiexec stand-in.</summary>
        void Install(string msi)
        {
            // Waiting lets the registry hold the install before the agent starts.
            using (var msiexec = Start("mono", "\"" + Path.Combine(Folder("ToolsFolder"), "msiexec.exe") + "\" /i \"" + Path.Combine(Bin, "Packages", msi) + "\" /qn"))
                msiexec.WaitForExit();
        }

        void SetMachineType(int henType)
        {
            string key = Path.Combine(_machine, "registry", "LocalMachine", "software", "microsoft", "windows", "currentversion", "hen");
            Directory.CreateDirectory(key);
            // A single int value, HEN_Type, in the values.xml form the Mono registry reads from a
            // key folder.
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values>\n<value name=\"HEN_Type\" type=\"int\">" + henType + "</value>\n</values>\n");
        }

        Process Start(string file, string args)
        {
            // The relative agent/DeployAgent.exe in Run resolves against this folder.
            var start = new ProcessStartInfo(file, args) { UseShellExecute = false, WorkingDirectory = _machine };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(_machine, "registry");
            // This lets backslash paths and differently cased names resolve on Linux.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["WINDOWS_TOOLS_DIR"] = Path.Combine(_machine, "tools");
            start.EnvironmentVariables["PATH"] = Folder("ToolsFolder") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            return Process.Start(start);
        }

        /// <summary>Runs the agent; a dialog of that title is awaited and answered with Return.</summary>
        int Run(string args, string dialog = null)
        {
            using (var agent = Start("mono", "agent/DeployAgent.exe " + args))
            {
                if (dialog != null)
                {
                    // --sync blocks until a window whose whole name is the title appears. The
                    // half-second pause gives it time before Return is sent.
                    using (var answer = Start("sh", "-c \"xdotool search --sync --name '^" + dialog + "$' >/dev/null && sleep 0.5 && xdotool key Return\""))
                    {
                        Assert.True(answer.WaitForExit(30000), "no dialog " + dialog);
                    }
                }
                // A hung agent is killed so it does not outlive the test.
                if (!agent.WaitForExit(60000))
                {
                    agent.Kill();
                    throw new TimeoutException("DeployAgent did not end");
                }
                return agent.ExitCode;
            }
        }

        [Fact]
        public void HelpIsShownAndClosedWithOk()
        {
            Assert.Equal(0, Run("-h", "Deploy Agent"));
            Assert.False(File.Exists(LogFile)); // no package was run
        }

        [Theory]
        [InlineData(null, RemoteClientMsi, "MLGRemoteClient")]
        [InlineData(1, "Cynerix.MultilabGlobal.Wpf.HmiClient.Setup.msi", "MLGHmiClient")]
        [InlineData(3, RemoteClientMsi, "MLGRemoteClient")] // Unknown: handled as the remote client
        public void MachineTypeDecidesWhatIsDeployed(int? henType, string msi, string product)
        {
            // With no HEN_Type value at all, the remote client is deployed, as for type 3.
            if (henType != null)
                SetMachineType(henType.Value);
            AddToPackage(msi);

            Assert.Equal(0, Run("-s"));

            Assert.Contains("msiexec.exe /i " + Path.Combine(_agent, "Include", "SensorLab", msi), Calls);
            string uninstall = Path.Combine(_machine, "registry", "LocalMachine", "software", "microsoft", "windows", "currentversion", "uninstall");
            Assert.Contains(Directory.GetFiles(uninstall, "values.xml", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains(">" + product + "<"));
            Assert.Contains("SensorLabPackage \"SensorLab\" completed", Log);
        }

        [Fact]
        public void RemoteClientTakesTheServersOfTheOldClient()
        {
            // the old client, registered with its executable as install location, and the new client's config
            Directory.CreateDirectory(Path.Combine(_machine, "Old"));
            File.WriteAllText(Path.Combine(_machine, "Old", "Cynerix.MultilabGlobal.Wpf.Client.exe"), "");
            // The semicolon list holds empty entries, and the json must still name both hosts.
            File.WriteAllText(Path.Combine(_machine, "Old", "Cynerix.MultilabGlobal.Wpf.Client.exe.config"),
                "<configuration><appSettings><add key=\"MLGServer\" value=\"hostA;;hostB;\" /></appSettings></configuration>");
            Directory.CreateDirectory(Path.Combine(_machine, "MLG", "RemoteClient"));
            File.WriteAllText(Path.Combine(_machine, "MLG", "RemoteClient", "Cynerix.MultilabGlobal.Wpf.Client.exe.config"), "<configuration />");
            Install("OldRemoteClient.msi");
            AddToPackage(RemoteClientMsi);

            Assert.Equal(0, Run("-s"));

            string json = File.ReadAllText(Path.Combine(_machine, "c:", "MLG", "RemoteClientConnections.json"));
            Assert.Contains("\"Host\": \"hostA\"", json);
            Assert.Contains("\"Host\": \"hostB\"", json);
        }

        [Fact]
        public void InstrumentDeploymentEndsFromTheItemAfterItsLastWindowsOnlyStep()
        {
            // as the README goes on after "Uninstall verification", on an instrument whose TwinCAT folder holds System.xml
            SetMachineType(0);
            Install("TwinCAT.msi");
            AddToPackage("Cynerix.MultilabGlobal.Service.Setup.msi");
            AddToPackage("Cynerix.MultilabGlobal.Wpf.Client.Setup.msi");

            // The run resumes at the named item, so the earlier Windows-only steps are not run.
            Assert.Equal(0, Run("-s -t \"Client uninstall\""));

            Assert.Contains("msiexec.exe /i " + Path.Combine(_agent, "Include", "SensorLab", "Cynerix.MultilabGlobal.Service.Setup.msi"), Calls);
            Assert.Contains(@"C:\MLG\CLIENT\Cynerix.MultilabGlobal.Wpf.Client.exe", File.ReadAllText(Path.Combine(_machine, "registry",
                "LocalMachine", "software", "microsoft", "windows nt", "currentversion", "winlogon", "values.xml")));
        }

        [Fact]
        public void FailingTaskEndsWithPackageFailedAndItsMessage()
        {
            // No setup is in the package, so the run fails with 3003, which is seen here as 3003 &
            // 0xFF = 187. The dialog has to be answered before the agent exits.
            Assert.Equal(3003 & 0xFF, Run("-s", "Package deployment"));
            Assert.Contains("package \"SensorLab\" failed to deploy", Log);
            Assert.Contains("Message: The setup for MLGRemoteClient cannot be found", Log);
        }

        [Fact]
        public void ResumesFromTheNamedTaskItem()
        {
            AddToPackage(RemoteClientMsi);

            Assert.Equal(0, Run("-s -t \"Remote Client installation\""));

            // Items before the named one are logged as skipped, not left out.
            Assert.Contains("RemoteClientVerifyDotnet4InstalledTaskItem \"Remote Check dotnet\" skipped", Log);
            Assert.Contains("RemoteClientKillClientTaskItem \"Remote Client kill\" skipped", Log);
            Assert.Contains("RemoteClientInstallClientTaskItem \"Remote Client installation\" completed", Log);
        }
    }
}
