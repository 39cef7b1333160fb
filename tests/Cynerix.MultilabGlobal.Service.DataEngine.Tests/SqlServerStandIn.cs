using System;
using System.Diagnostics;
using System.IO;
using Cynerix.MultilabGlobal.Service.DataEngine;

namespace Cynerix.MultilabGlobal.Service.DataEngine.Tests
{
    /// <summary>
    /// Runs stubs/SqlServer (the SQL Server stand-in) on a free loopback port with an empty MLGDB and
    /// points DataManager at it.
    /// </summary>
    public sealed class SqlServerStandIn : IDisposable
    {
        private readonly Process _server;
        private readonly string _dataDirectory = Path.Combine(Path.GetTempPath(), "mlgdb-" + Guid.NewGuid().ToString("N"));

        public SqlServerStandIn()
        {
            // Five levels up from the test output folder to the folder holding stubs.
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/SqlServer/sqlserver.py"));
            _server = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" --port 0 --data \"" + _dataDirectory + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            string port = _server.StandardOutput.ReadLine().Split(' ')[1];

            DataManager.InitializeFromArguments(new[] { "-db", "master" });
            DataManager.DataSourceLocation = "127.0.0.1," + port;
            // MLGDB is created over a master connection before DataManager is pointed at it.
            new DataManager().ExecuteStructureCommand("CREATE DATABASE MLGDB");
            DataManager.InitializeFromArguments(new[] { "-db", "MLGDB" });
            DataManager.DataSourceLocation = "127.0.0.1," + port;
        }

        public void Dispose()
        {
            // Stop the server and wait for it to exit before deleting the data directory it writes
            // to.
            _server.Kill();
            _server.WaitForExit();
            Directory.Delete(_dataDirectory, true);
        }
    }
}
