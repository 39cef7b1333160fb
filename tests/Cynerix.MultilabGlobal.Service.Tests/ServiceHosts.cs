using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.ServiceModel;
using System.Threading;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.Service;
using Cynerix.MultilabGlobal.Service.Service.GlobalErrorHandling;

namespace Cynerix.MultilabGlobal.Service.Tests
{
    /// <summary>
    /// Runs stubs/SqlServer on a free loopback port with MLGDB built from the embedded scripts (as the
    /// installer does), points DataManager at it, and hosts the general and revision services on
    /// net.tcp at 127.0.0.1 as the service program does.
    /// </summary>
    public sealed class ServiceHosts : IDisposable
    {
        private readonly Process _server;
        private readonly string _data = Path.Combine(Path.GetTempPath(), "mlgdb-" + Guid.NewGuid().ToString("N"));
        private ServiceHost _general;
        private ServiceHost _revision;
        public readonly string Host;
        public readonly string GeneralAddress = "net.tcp://127.0.0.1:" + FreePort() + "/GeneralService";
        public readonly string RevisionAddress = "net.tcp://127.0.0.1:" + FreePort() + "/RevisionService";

        public ServiceHosts()
        {
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/SqlServer/sqlserver.py"));
            _server = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" --port 0 --data \"" + _data + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            Host = "127.0.0.1," + _server.StandardOutput.ReadLine().Split(' ')[1];
            try
            {
                DataManager.InitializeFromArguments(new string[0]);
                DataManager.DataSourceLocation = Host;
                foreach (string name in new[] { "CreateDatabaseAndUser.sql", "CreateTable.sql", "InitialData.sql", "InitialDataTelegrams.sql" })
                {
                    string file = EngineHelper.CreateTempScript(name);
                    EngineHelper.RunScriptsExt(Host, message => { }, File.ReadAllText(file));
                    File.Delete(file);
                }

                // Each host listens on a port of its own: Mono's net.tcp does not share a port between hosts.
                // Mono's net.tcp listener leaves a transaction scope open on the thread that opens it, in
                // which later SqlClient connections would enlist: the hosts are opened on a thread of their own.
                OnThreadOfItsOwn(() =>
                {
                    _general = Open(new GeneralService(), typeof(IMultiLabGeneralContract), GeneralAddress);
                    _revision = Open(new RevisionService(), typeof(IMlgRevision), RevisionAddress);
                }, Timeout.InfiniteTimeSpan);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private static ServiceHost Open(object service, Type contract, string address)
        {
            var host = new ServiceHost(service);
            // As the service program does: Mono leaves the class's error handler behaviour out.
            ErrorHandlerBehaviourAttribute.AddTo(host);
            host.AddServiceEndpoint(contract, new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = 64 << 20 }, address);
            host.Open();
            return host;
        }

        /// <summary>
        /// A client's channel, opened. Mono's net.tcp listener drops a connection that comes while it closes the one
        /// before (its look at the open channels' addresses throws), and that client waits for ever for the answer to
        /// its preamble: a channel not open within 10 s is aborted, and a new one is opened.
        /// </summary>
        internal static TProxy Opened<TProxy>(Func<TProxy> create) where TProxy : ICommunicationObject
        {
            TProxy proxy = create();
            if (OnThreadOfItsOwn(proxy.Open, TimeSpan.FromSeconds(10)))
                return proxy;
            proxy.Abort();
            TProxy again = create();
            again.Open();
            return again;
        }

        /// <summary>
        /// Runs work on a thread of its own and throws what it threw; false when it has not ended within the timeout.
        /// </summary>
        private static bool OnThreadOfItsOwn(Action work, TimeSpan timeout)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            }) { IsBackground = true };
            thread.Start();
            if (!thread.Join(timeout))
                return false;
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
            return true;
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            _general?.Close();
            _revision?.Close();
            _server.Kill();
            _server.WaitForExit();
            Directory.Delete(_data, true);
        }
    }
}
