using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Instrument.State;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Proxies;
using Cynerix.MultilabGlobal.Wpf.Client.Proxies;
using Ionic.Zip;
using Xunit;

// One test at a time: on two cores, the in-process hosts of GeneralServiceTests now and then never answered a
// connection made while this test's service program ran or stopped beside them.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cynerix.MultilabGlobal.Service.Tests
{
    /// <summary>
    /// The service program as it is started: Cynerix.MultilabGlobal.Service.exe as a child process, with its
    /// App.config pointed at stubs/SqlServer (empty: started with -db OTHERDB, the service creates OTHERDB), its hosts
    /// on free loopback ports and simulation mode replaying one Celox recording; a client through 031's proxies.
    /// </summary>
    public class ServiceStartTests
    {
        /// <summary>
        /// Callbacks arrive on service threads while the test thread is blocked in Next, so they
        /// must not wait for the test thread or for each other.
        /// </summary>
        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
        private sealed class Callback : IMlgClientCallbackHandler
        {
            public readonly BlockingCollection<MlgOperationArgumentBase> Received = new BlockingCollection<MlgOperationArgumentBase>();

            public void Excecute(MlgOperationArgumentBase operationArgument) => Received.Add(operationArgument);

            /// <summary>
            /// Arguments that do not match are taken and dropped. Each wait therefore sees only
            /// what arrives after the previous match, and the calls must follow the order the
            /// service sends in. The deadline is two minutes for the whole wait, not for each
            /// argument.
            /// </summary>
            public T Next<T>(Func<T, bool> match) where T : MlgOperationArgumentBase
            {
                var deadline = DateTime.Now.AddMinutes(2);
                while (Received.TryTake(out MlgOperationArgumentBase argument, deadline - DateTime.Now))
                    if (argument is T found && match(found))
                        return found;
                throw new TimeoutException("no " + typeof(T).Name);
            }
        }

        [Fact]
        public void ClientRegistersAndReceivesTheStateAndASimulatedMeasurementWhichIsListedAndExported()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // The repository root lies five directories above the test's bin directory.
            string repo = Path.GetFullPath(Path.Combine(bin, "../../../../.."));
            string run = Path.Combine(Path.GetTempPath(), "mlgservice-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(run, "Simulation"));
            File.Copy(Path.Combine(repo, "tests/Cynerix.MultilabGlobal.Service.Simulation.Tests/Samples/celox.csv"), Path.Combine(run, "Simulation/celox.csv"));
            File.Copy(Path.Combine(bin, "Cynerix.MultilabGlobal.Service.exe"), Path.Combine(run, "Cynerix.MultilabGlobal.Service.exe"));

            // Port 0 lets the stub choose a port. Its first line of output carries that port as
            // the second space-separated word.
            Process sql = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(repo, "stubs/SqlServer/sqlserver.py") + "\" --port 0 --data \"" + Path.Combine(run, "data") + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true });
            Process service = null;
            try
            {
                // The program's own App.config with the test's database, ports and recording.
                XDocument config = XDocument.Load(Path.Combine(bin, "Cynerix.MultilabGlobal.Service.exe.config"));
                // Written as "host,port", the form SQL Server connection strings use for an
                // explicit port.
                string dbLocation = "127.0.0.1," + sql.StandardOutput.ReadLine().Split(' ')[1];
                var settings = new Dictionary<string, string>
                {
                    { "DBLocation", dbLocation },
                    { "ConnectDAQ", "false" }, { "SimulateMeasurements", "true" }, { "SimulationDirectory", Path.Combine(run, "Simulation") }
                };
                // Only keys already in the config are replaced; a key it lacks is not added.
                foreach (XElement add in config.Root.Element("appSettings").Elements("add").Where(a => settings.ContainsKey((string)a.Attribute("key"))))
                    add.SetAttributeValue("value", settings[(string)add.Attribute("key")]);
                var addresses = new Dictionary<string, EndpointAddress>();
                foreach (XAttribute address in config.Descendants("service").Elements("endpoint").Attributes("address"))
                {
                    // Each service endpoint gets a free port. It is keyed by its path, such as
                    // "MeasurementService", for the proxies below.
                    var uri = new UriBuilder(address.Value) { Port = ServiceHosts.FreePort() };
                    address.Value = uri.ToString();
                    addresses[uri.Path.Trim('/')] = new EndpointAddress(uri.Uri);
                }
                config.Save(Path.Combine(run, "Cynerix.MultilabGlobal.Service.exe.config"));

                var start = new ProcessStartInfo("mono", "\"" + Path.Combine(run, "Cynerix.MultilabGlobal.Service.exe") + "\" -db OTHERDB")
                    { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = run };
                // The service exe is copied alone into the run directory and loads its assemblies
                // from the test's bin directory.
                start.EnvironmentVariables["MONO_PATH"] = bin;
                service = Process.Start(start);
                string line;
                // A null line means the output ended before the started message, which makes the
                // assert below fail.
                while ((line = service.StandardOutput.ReadLine()) != null && !line.Contains("MLGService started"))
                {
                }
                Assert.NotNull(line);

                var callback = new Callback();
                var measurementService = new MeasurementServiceProxy(new InstanceContext(callback), "MeasurementServiceEndpoint", addresses["MeasurementService"]);
                Guid client = Guid.NewGuid();
                // Interests are given as upper-cased full type names.
                measurementService.Register(client, new[] { typeof(MlgOperationArgumentSystemState), typeof(MlgOperationArgumentSamples),
                    typeof(MlgOperationArgumentEvaluatedResult), typeof(MlgOperationArgumentMeasurement) }.Select(t => t.FullName.ToUpperInvariant()).ToList());

                // The state on registering, then each change of the start (hardware test, then ready: Normal).
                callback.Next<MlgOperationArgumentSystemState>(s => s.CurrentState == InstrumentState.Normal);
                Assert.NotEmpty(callback.Next<MlgOperationArgumentSamples>(s => s.Place == Places.Place1).ChannelSamplelist);
                Assert.NotNull(callback.Next<MlgOperationArgumentEvaluatedResult>(r => r.Place == Places.Place1).EvaluatedResult);
                callback.Next<MlgOperationArgumentMeasurement>(m => m.Place == Places.Place1 && m.State >= MeasurementState.PostCalculationFinished);
                measurementService.UnRegister(client);
                measurementService.Abort();

                var multiThreaded = new MlgMultiThreadedServiceProxy("MultiThreadedServiceEndpoint", addresses["MultiThreadedService"]);
                // The measurement is saved by a queue of its own: listed once it is stored.
                List<MeasurementInfoView> listed;
                // The list is polled every half second for up to 30 seconds. If it is still empty
                // after that, First throws.
                var until = DateTime.Now.AddSeconds(30);
                while ((listed = multiThreaded.GetMeasurementInfoViewsFiltered(10, int.MaxValue, new List<MeasurementType> { MeasurementType.Normal }, new List<string>(),
                    DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), "", new List<Places> { Places.Place1 }, false)).Count == 0 && DateTime.Now < until)
                    System.Threading.Thread.Sleep(500);
                Assert.Equal("Celox", listed.First().ApplicationName);
                // Item1 holds a zip archive, and its output.csv must carry the measurement's
                // application name.
                byte[] export = multiThreaded.GetMeasurementInfoViewsBCPSelection(new List<string> { listed.First().MeasurementId.ToString() }, new List<string>(),
                    true, "yyyy-MM-dd HH:mm:ss", false, false, false, false).Item1;
                using (var zip = ZipFile.Read(new MemoryStream(export)))
                using (var csv = new StreamReader(zip["output.csv"].OpenReader()))
                    Assert.Contains(";Celox;", csv.ReadToEnd());
                multiThreaded.Close();
                // Stored in the database the service was asked for; MLGDB is not made.
                string master = "Data Source=" + dbLocation + ";Initial Catalog=master;User ID=mlgdb_user;Password=x";
                Assert.True(EngineHelper.DatabaseExists("OTHERDB", master));
                Assert.False(EngineHelper.DatabaseExists("MLGDB", master));

                // The end of the input stops the service.
                service.StandardInput.Close();
                // The service gets 60 seconds to stop after its input ends.
                Assert.True(service.WaitForExit(60000));
                Assert.Equal(0, service.ExitCode);
                Assert.Contains("MLGService stopped", service.StandardOutput.ReadToEnd());
            }
            finally
            {
                // Mono's WCF client leaves a transaction on this thread, which a fixture built next on it would enlist in.
                System.Transactions.Transaction.Current = null;
                // The service is still running here only when the test failed before stopping it.
                if (service != null && !service.HasExited)
                    service.Kill();
                sql.Kill();
                // The stub keeps its data inside the run directory, so it must exit before that
                // directory is deleted.
                sql.WaitForExit();
                Directory.Delete(run, true);
            }
        }
    }
}
