using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Service.Tests
{
    /// <summary>
    /// The configuration a measurement application reads at Places.Simulation: stubs/SqlServer on a free
    /// loopback port with MLGDB made by 020's scripts (units, evaluation types, settings version 1) plus the
    /// formulas given, loaded by SystemConfigurator as for a simulation of Place1's settings. Parameters
    /// are then set through the configuration's own parameter set.
    /// </summary>
    public sealed class SimulationConfiguration : IDisposable
    {
        /// <summary>
        /// The stub server process; Dispose kills it before its data directory is removed.
        /// </summary>
        private readonly Process _server;
        /// <summary>
        /// Each instance gets its own data directory, so parallel or repeated runs never share
        /// database files.
        /// </summary>
        private readonly string _data = Path.Combine(Path.GetTempPath(), "mlgdb-" + Guid.NewGuid().ToString("N"));

        public SimulationConfiguration(params string[] formulaInserts)
        {
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/SqlServer/sqlserver.py"));
            // "--port 0" lets the server pick a free port. Output is redirected because the chosen
            // port is read from its first line.
            _server = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" --port 0 --data \"" + _data + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // ReadLine blocks until the server prints its first line. The second space-separated
            // word is the port, joined as "host,port" for SQL Server.
            string host = "127.0.0.1," + _server.StandardOutput.ReadLine().Split(' ')[1];
            DataManager.InitializeFromArguments(new string[0]);
            DataManager.DataSourceLocation = host;
            // This order is required: database and user first, then tables, then the rows that
            // fill them.
            foreach (string name in new[] { "CreateDatabaseAndUser.sql", "CreateTable.sql", "InitialData.sql" })
            {
                // The temporary script file is deleted right after the run, and progress messages
                // are discarded.
                string file = EngineHelper.CreateTempScript(name);
                EngineHelper.RunScriptsExt(host, message => { }, File.ReadAllText(file));
                File.Delete(file);
            }
            // Formulas are inserted after the initial data because their rows refer to its
            // evaluation types and units.
            using (var dataManager = new DataManager())
                foreach (string insert in formulaInserts)
                    dataManager.ExecuteNonQuery(insert, null);

            // The configurator is built only once the database is filled, so its cache already
            // holds the inserted formulas.
            SystemConfigurator.Instance = new SystemConfigurator(true);
            SystemConfigurator.Instance.CacheSimulationParameterSet(Places.Place1, 1);
        }

        /// <summary>
        /// Replaces the cached parameter for Places.Simulation. The type code follows the runtime
        /// type: bool is B, int is I, double is D, and anything else is cast to string as A (a
        /// different type throws). So 3 and 3.0 are stored differently.
        /// </summary>
        public void Set(ParameterName name, object value)
        {
            var parameter = new UsedParameter { ParamNameId = (int)name };
            if (value is bool) { parameter.ParamValueType = "B"; parameter.ParamBitValue = (bool)value; }
            else if (value is int) { parameter.ParamValueType = "I"; parameter.ParamIntegerValue = (int)value; }
            else if (value is double) { parameter.ParamValueType = "D"; parameter.ParamDecimalValue = (double)value; }
            else { parameter.ParamValueType = "A"; parameter.ParamAlphanumericValue = (string)value; }
            SystemConfigurator.Instance.GetCurrentParameterValues[Places.Simulation][(int)name] = parameter;
        }

        public static SampleValue Value(ChannelType type, double value, double volts)
        {
            var sampleValue = SampleValue.NewInstance(type);
            sampleValue.ChannelIsValid = true;
            sampleValue.Value = value;
            sampleValue.VoltageValue = volts;
            // Temperature values also need the Valid state, or they are not treated as valid
            // readings.
            if (sampleValue is TmpSampleValue)
                ((TmpSampleValue)sampleValue).State = TmpSampleState.Valid;
            return sampleValue;
        }

        /// <summary>
        /// Feeds the samples as the simulator does (034 MeasurementSimulator): one after the other, then
        /// invalid copies of the last one, telling the application from the second copy on that the
        /// data stopped, until it is done.
        /// </summary>
        public static void Run(ApplicationBase application, IList<Sample> samples)
        {
            bool done = false;
            // Keeps the run from writing the measurement to the database.
            application.StoreMeasurement = false;
            application.InitializeApplication();
            // Either ApplicationDone or WireBreak ends the loop.
            application.ApplicationDone += (p, a) => done = true;
            application.WireBreak += (p, a, c, r) => done = true;
            long timestamp = 0;
            for (int i = 0; !done; i++)
            {
                // Past the end of the list, the last sample serves as the template for the invalid
                // copies.
                Sample sample = samples[Math.Min(i, samples.Count - 1)];
                if (i >= samples.Count)
                {
                    // Each copy comes 100000 after the previous timestamp, so timestamps keep
                    // rising. SampleIndex -1 marks it as synthetic.
                    var copy = new Sample { Timestamp = timestamp + 100000, SampleIndex = -1 };
                    foreach (SampleValue value in sample.Values)
                    {
                        SampleValue dummy = Value(value.ChannelType, value.Value, value.VoltageValue);
                        dummy.ChannelIsValid = false;
                        copy.Values.Add(dummy);
                    }
                    sample = copy;
                    // The first copy (i == Count) goes out without the stop notice. From the
                    // second copy on, it precedes every sample.
                    if (i > samples.Count)
                        application.SimulationDataStopped();
                    // Gives up on the 1001st copy after the stop notice began.
                    if (i > samples.Count + 1000)
                        throw new TimeoutException("the application did not end");
                }
                // Tracks the last timestamp sent so the next copy follows it.
                timestamp = sample.Timestamp;
                application.SampleArrived(sample);
            }
        }

        public void Dispose()
        {
            // The server must have exited before its data directory can be deleted.
            _server.Kill();
            _server.WaitForExit();
            Directory.Delete(_data, true);
        }
    }
}
