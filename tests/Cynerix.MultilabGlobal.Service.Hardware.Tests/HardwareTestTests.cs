using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Cynerix.MultilabGlobal.Service.Hardware.Components;
using Microsoft.Win32;
using HardwareTestResults = Cynerix.MultilabGlobal.Service.General.DataEntities.HardwareTestResults;
using InstrumentType = Cynerix.MultilabGlobal.Service.General.Enums.InstrumentType;
using SettingsDetails = Cynerix.MultilabGlobal.Service.General.DataEntities.SettingsDetails;
using Xunit;

namespace Cynerix.MultilabGlobal.Service.Hardware.Tests
{
    /// <summary>
    /// The hardware test on a machine made here: a Mono registry folder listing the installed products, the netsh
    /// stand-in (stubs/WindowsTools) listing the network adapters, the TwinCAT stand-ins, and the SQL Server stand-in
    /// (stubs/SqlServer) on 127.0.0.1 keeping the results.
    /// </summary>
    public sealed class HardwareTestTests : IDisposable
    {
        /// <summary>
        /// One temporary folder per test holds the tools, the registry and the database; Dispose
        /// deletes it.
        /// </summary>
        private readonly string _machine = Path.Combine(Path.GetTempPath(), "hwtest-" + Guid.NewGuid().ToString("N"));
        private readonly Process _sqlServer;

        public HardwareTestTests()
        {
            string tools = Directory.CreateDirectory(Path.Combine(_machine, "tools")).FullName;
            string toolsStandIn = typeof(HardwareTestTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "ToolsFolder").Value;
            File.WriteAllText(Path.Combine(tools, "netsh"), "#!/bin/sh\nexec mono \"" + toolsStandIn + "/netsh.exe\" \"$@\"\n");
            Process.Start("chmod", "+x \"" + Path.Combine(tools, "netsh") + "\"").WaitForExit();
            // The adapters as State|Name lines: LAN connected and EtherCAT disconnected, which the
            // adapter assertions rely on.
            File.WriteAllLines(Path.Combine(tools, "netsh.interfaces"), new[] { "Connected|LAN", "Disconnected|EtherCAT" });
            Environment.SetEnvironmentVariable("WINDOWS_TOOLS_DIR", tools);
            // The tools folder goes first on PATH so this netsh is found before any other.
            Environment.SetEnvironmentVariable("PATH", tools + ":" + Environment.GetEnvironmentVariable("PATH"));

            // Set this before the first Registry access so the keys are written under the test
            // folder.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(_machine, "registry"));
            // This uninstall entry is what makes the results list TwinCAT as installed, with
            // version 2.11.2302.
            using (RegistryKey product = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5C6A1F0E-0000-4000-8000-000000000001}"))
            {
                product.SetValue("DisplayName", "TwinCAT");
                product.SetValue("DisplayVersion", "2.11.2302");
            }

            string server = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/SqlServer/sqlserver.py"));
            // Same start as SqlServerStandIn, with the database files inside the test folder.
            _sqlServer = Process.Start(new ProcessStartInfo("python3", "\"" + server + "\" --port 0 --data \"" + _machine + "/db\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            string port = _sqlServer.StandardOutput.ReadLine().Split(' ')[1];
            DataManager.InitializeFromArguments(new[] { "-db", "master" });
            DataManager.DataSourceLocation = "127.0.0.1," + port;
            // MLGDB is created over a master connection before DataManager is pointed at it.
            new DataManager().ExecuteStructureCommand("CREATE DATABASE MLGDB");
            DataManager.InitializeFromArguments(new[] { "-db", "MLGDB" });
            DataManager.DataSourceLocation = "127.0.0.1," + port;
            new DataManager().ExecuteStructureCommand("CREATE TABLE HardwareTestResultSet (SetId INT IDENTITY(1,1) PRIMARY KEY, Timestamp DATETIME NOT NULL)");
            new DataManager().ExecuteStructureCommand("CREATE TABLE HardwareTestResult (SetId INT NOT NULL, HardwareComponentType INT NOT NULL, InstallState INT NOT NULL, " +
                "OperationalState INT NOT NULL, HardwareVersion NVARCHAR(50), SoftwareVersion NVARCHAR(50), IsInUse BIT NOT NULL)");
        }

        public void Dispose()
        {
            // Stop the server and wait for it to exit before deleting the folder holding its data.
            _sqlServer.Kill();
            _sqlServer.WaitForExit();
            Directory.Delete(_machine, true);
        }

        [Fact]
        public void HardwareTestReportsAndKeepsEachComponentsState()
        {
            var events = new System.Collections.Generic.List<string>();
            // The handlers are attached before ExecuteTest, and the manager is disposed before the
            // results are read.
            using (HardwareManager manager = HardwareManager.Create(InstrumentType.Sensorlab))
            {
                manager.TestExecuting += (s, e) => events.Add("executing");
                manager.ComponentRefreshed += c => events.Add(c.HardwareComponentType.ToString());
                manager.TestExecuted += (s, e) => events.Add("executed");
                manager.ExecuteTest(new SettingsDetails());
            }

            // The results are read back from the database, so the assertions cover what was
            // stored.
            HardwareTestResults latest = HardwareTestResults.GetLatestTestResults();
            string States(HardwareComponentType type)
            {
                HardwareComponent c = latest.Components.Single(x => x.HardwareComponentType == type);
                return c.InstallState + " " + c.OperationalState + " " + c.SoftwareVersion + " " + c.IsInUse;
            }

            Assert.Equal(8, latest.Components.Count);
            Assert.Equal("Installed Operational " + Environment.Version + " True", States(HardwareComponentType.DotNetFramework));
            Assert.Equal("Installed NotSupported " + Environment.OSVersion.Version + " True", States(HardwareComponentType.OperatingSystem));
            // A missing software version leaves two spaces.
            Assert.Equal("NotInstalled NotOperational  True", States(HardwareComponentType.TouchScreenDriver));
            // The product list says TwinCAT is installed; its system service is not there.
            Assert.Equal("Installed NotOperational 2.11.2302 True", States(HardwareComponentType.TwinCat));
            Assert.Equal("NotInstalled RestartRequired  False", States(HardwareComponentType.TwinCatSerialCom));
            Assert.Equal("NotInstalled RestartRequired  False", States(HardwareComponentType.TwinCatEthernetIp));
            // Enabled and connected: in use; without C:\TwinCAT\System.xml the TwinCAT network driver is not judged.
            Assert.Equal("Installed Unspecified  True", States(HardwareComponentType.LanAdapter));
            Assert.Equal("Installed Unspecified  False", States(HardwareComponentType.EthercatAdapter));
            // 10 events: executing, one refresh for each of the 8 components, then executed.
            Assert.Equal(10, events.Count);
            Assert.Equal(new[] { "executing", "executed" }, new[] { events.First(), events.Last() });
        }
    }
}
