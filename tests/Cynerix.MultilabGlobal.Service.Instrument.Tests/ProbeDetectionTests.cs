using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Classes.Base;
using Cynerix.MultilabGlobal.Clients.Interfaces;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.Instrument.Component;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.Status;
using Cynerix.MultilabGlobal.Service.General.Utils;
using TwinCAT.Ads;
using Xunit;
using MlgInstrument = Cynerix.MultilabGlobal.Service.Instrument.Instrument.Instrument;

namespace Cynerix.MultilabGlobal.Service.Instrument.Tests
{
    /// <summary>
    /// The instrument's surroundings: the settings of stubs/SqlServer (MLGDB made by 020's scripts, place 1
    /// wired on ADS port 1) loaded by SystemConfigurator, and the PLC of stubs/TwinCAT.Ads.
    /// </summary>
    public sealed class InstrumentSurroundings : IDisposable
    {
        private readonly Process _server;
        private readonly string _data = Path.Combine(Path.GetTempPath(), "mlgdb-" + Guid.NewGuid().ToString("N"));
        private volatile bool _stopped;

        public InstrumentSurroundings()
        {
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/SqlServer/sqlserver.py"));
            _server = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" --port 0 --data \"" + _data + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            string host = "127.0.0.1," + _server.StandardOutput.ReadLine().Split(' ')[1];
            DataManager.InitializeFromArguments(new string[0]);
            DataManager.DataSourceLocation = host;
            foreach (string name in new[] { "CreateDatabaseAndUser.sql", "CreateTable.sql", "InitialData.sql" })
            {
                string file = EngineHelper.CreateTempScript(name);
                EngineHelper.RunScriptsExt(host, message => { }, File.ReadAllText(file));
                File.Delete(file);
            }
            // Places count from 0 (Place1) in PlaceSequenceId; place 2 is left out.
            Execute("UPDATE PlaceConfig SET PlaceSequenceId = 0 WHERE PlaceConfigId = 1");
            Execute("UPDATE PlaceConfig SET PlaceSequenceId = 1, IsEnabled = 0 WHERE PlaceConfigId = 2");
            Set(ParameterName.ProbeDetectDebounce, 3.0);
            Set(ParameterName.VOpenThr, 1.0);
            Set(ParameterName.VShortThr, 0.01);
            Set(ParameterName.EnableCelox, true);
            // whole numbers the instrument reads as int
            Set(ParameterName.TChrHoldoff, 5);
            Set(ParameterName.Bath_Level_Temperature_Window, 10);
            foreach (var name in new[] { ParameterName.BathLevelEmf_RiseDetectionTmp_Threshold, ParameterName.BathLevelEmf_RiseDetectionEmf_Threshold,
                ParameterName.BathLevelEmf_FilterLengthTmp, ParameterName.BathLevelEmf_FilterLengthEmf, ParameterName.BathLevelEmf_EmfOnlyDetectionThreshold })
                Set(name, 5);
            SystemConfigurator.Instance = new SystemConfigurator(true);

            // The EtherCAT master (port 301) names the I/O module (net id, port 1001) and gives the cold junction (23 °C);
            // the module takes every command at once (reply 1: done).
            AdsPlc.Local(301).Write(0xF020, 0, new byte[] { 127, 0, 0, 1, 1, 1, 0xE9, 0x03 });
            AdsPlc.Local(301).Write(0xF020, 12, BitConverter.GetBytes(23000));
            AdsPlc module = AdsPlc.Local(1001);
            new Thread(() =>
            {
                while (!_stopped)
                {
                    module.Write(0xF2C2, 0x21000002, new byte[] { 1 });
                    module.Write(0xF302, 0x21000002, new byte[] { 1 });
                    Thread.Sleep(1);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>Sets a parameter in the parameter sets of both places of settings version 1, typed as the instrument reads it.</summary>
        private static void Set(ParameterName name, object value)
        {
            string type = value is bool ? "B" : value is int ? "I" : "D";
            string column = type == "B" ? "ParamValueDefaultBit" : type == "I" ? "ParamValueDefaultInt" : "ParamValueDefaultDecimal";
            var p = new SerializableDictionary<string, object> { { "@id", (int)name }, { "@type", type }, { "@value", value } };
            Execute("UPDATE InstrumentParamNameSet SET ParamValueType = @type WHERE ParamNameId = @id", p);
            Execute("UPDATE InstrumentParamUsedValue SET " + column + " = @value WHERE ParamNameId = @id", p);
        }

        private static void Execute(string sql, SerializableDictionary<string, object> parameters = null)
        {
            using (var dm = new DataManager())
                dm.ExecuteNonQuery(sql, parameters ?? new SerializableDictionary<string, object>());
        }

        public void Dispose()
        {
            _stopped = true;
            try
            {
                MlgInstrument.Instance.DestroyInstrument();
            }
            finally
            {
                _server.Kill();
                _server.WaitForExit();
                Directory.Delete(_data, true);
            }
        }
    }

    /// <summary>
    /// The instrument started as the service starts it; the PLC plays the probe.
    /// </summary>
    public class ProbeDetectionTests : IClassFixture<InstrumentSurroundings>
    {
        [Fact]
        public void ThermocoupleOnChannel0AndOpenChannel1StartTheCeloxApplication()
        {
            MlgInstrument.Instance.InitializeInstrument(new Collection<DataSourceConfiguration>(SystemConfigurator.Instance.GetCurrentPlaceChannelConfig()), true);

            // The probe on place 1 every 20 ms: 0.1 mV on channel 0 (a cold thermocouple: short), 2 V on channel 1 (open).
            AdsPlc plc = AdsPlc.Local(1);
            ApplicationBase app = null;
            var watch = Stopwatch.StartNew();
            for (int ts = 1; (app?.FirstComponent == null) && watch.Elapsed.TotalSeconds < 30; ts++)
            {
                plc.SetSymbol("MAIN.Place1Channel0", Record(0, ts, 10, 10000));
                plc.SetSymbol("MAIN.Place1Channel1", Record(1, ts, 50000, 200000000));
                Thread.Sleep(20);
                MlgInstrument.Instance.Applications.TryGetValue(Places.Place1, out app);
            }

            Assert.IsType<CeloxApplication.Application.CeloxApplication>(app);
            Assert.Equal(ProbeType.Temperature, app.Probe);
            Assert.NotNull(app.FirstComponent);
        }

        /// <summary>
        /// The channel patterns the detector tells apart (R50K: the 50 kOhm id resistor, seen as a resistance
        /// drifting through the window while the probe heats up).
        /// </summary>
        [Theory]
        [InlineData(0.0001, 2.0, false, ProbeType.Temperature)]  // thermocouple, nothing on channel 1: the Celox application
        [InlineData(0.0001, 0.0001, false, ProbeType.Taptip)]    // two thermocouples
        [InlineData(2.0, 0.0001, false, ProbeType.EconOCarb)]    // a thermocouple on channel 1 only
        [InlineData(0.0001, 0.5, true, ProbeType.CeloxSlac)]     // thermocouple and the id resistor on channel 1
        [InlineData(2.0, 2.0, false, ProbeType.NoProbe)]         // nothing connected: no detection
        public void ChannelPatternsGiveTheirProbeType(double volts0, double volts1, bool r50kOnChannel1, ProbeType expected)
        {
            var buffer = new ResistanceBuffer();
            var detector = new ProbeDetector(ProbeDetector.ProbeDetectionModes.Normal, buffer)
            {
                Place = Places.Place2, DetectDebounce = 3, TChrHoldoff = 5, VOpenThreshold = 1.0, VShortThreshold = 0.01, R50KidLL = 40000, R50KidUL = 60000
            };
            ProbeType detected = ProbeType.NoProbe;
            detector.ProbeDetected += (place, sender, type, insulation, resistances, forced) => detected = type;
            detector.InitializeComponent();
            detector.SetProbeDetectorActive();
            for (int i = 0; i < 20 && detected == ProbeType.NoProbe; i++)
            {
                var sample = new InstrumentSample { Timestamp = i * 10000L };
                sample.Values.Add(new InstrumentSampleValue { Voltage = volts0, Resistance = 50, IsValid = true });
                sample.Values.Add(new InstrumentSampleValue { Voltage = volts1, Resistance = r50kOnChannel1 ? 200000.0 / (2 + i) : 100000, IsValid = true });
                buffer.DoInternalWork(sample);
                detector.DoInternalWork(sample);
            }
            Assert.Equal(expected, detected);
        }

        /// <summary>
        /// A probe that was in when the service started (no samples before its detection) sends no buffers; the
        /// next probe's detection still sends its 10 samples after detection.
        /// </summary>
        [Fact]
        public void DetectionAfterAProbeInAtStartSendsItsBuffers()
        {
            var buffer = new ResistanceBuffer();
            var detector = new ProbeDetector(ProbeDetector.ProbeDetectionModes.Normal, buffer)
            {
                Place = Places.Place2, DetectDebounce = 3, TChrHoldoff = 5, VOpenThreshold = 1.0, VShortThreshold = 0.01
            };
            int samplesAfter = 0;
            detector.TransmitProbeDetectorBuffer += (sender, before, after) => samplesAfter = after.Count;
            StatusWord.Instance.SetValue(Places.Place2, StatusWord.ProbeTypeCharSection, 'T');
            detector.InitializeComponent();
            StatusWord.Instance.SetValue(Places.Place2, StatusWord.ProbeTypeCharSection, 'N');
            for (int i = 0; i < 50; i++)
            {
                // the probe of the start is taken out at 20; a thermocouple comes in at 30
                if (i == 20) detector.ProbeReleasedByExternalApplication();
                var sample = new InstrumentSample { Timestamp = i * 10000L };
                sample.Values.Add(new InstrumentSampleValue { Voltage = i < 30 ? 2.0 : 0.0001, Resistance = 50, IsValid = true });
                sample.Values.Add(new InstrumentSampleValue { Voltage = 2.0, Resistance = 100000, IsValid = true });
                buffer.DoInternalWork(sample);
                detector.DoInternalWork(sample);
            }
            Assert.Equal(10, samplesAfter);
        }

        /// <summary>
        /// A wired lance check whose channel reads only invalid samples (a broken lance) ends after its 30 s with
        /// no resistance; a check on no channel (-1) beside it is skipped.
        /// </summary>
        [Fact]
        public void LanceCheckOnAChannelReadingInvalidEnds()
        {
            var initiator = new PlaceInitiator.PlcPlaceInitiator { Place = Places.Place2 };
            var detector = new ProbeDetector(ProbeDetector.ProbeDetectionModes.Normal, new ResistanceBuffer()) { Place = Places.Place2 };
            var checks = new List<LanceCheck>
            {
                new LanceCheck { FromChannelNumber = -1, ToChannelNumber = -1, Switches = 2 },
                new LanceCheck { FromChannelNumber = 0, ToChannelNumber = 1, Switches = 1 }
            };
            bool stopped = false;
            var relay = new Relay();
            initiator.Start();
            new Thread(() =>
            {
                while (!stopped)
                {
                    var sample = new InstrumentSample();
                    sample.Values.Add(new InstrumentSampleValue { IsValid = false });
                    sample.Values.Add(new InstrumentSampleValue { IsValid = false });
                    initiator.AddSampleToQueue(sample);
                    Thread.Sleep(2);
                }
            }) { IsBackground = true }.Start();
            try
            {
                var check = Task.Run(() => new AdvancedLanceCheck().PerformLanceCheck(Places.Place2, checks, detector, initiator, false));
                Assert.True(check.Wait(TimeSpan.FromSeconds(60)));
                Assert.True(double.IsNaN(check.Result.Single(c => c.FromChannelNumber == 0).CalculatedResistance));
            }
            finally
            {
                stopped = true;
                initiator.Stop();
                relay.Dispose();
            }
        }

        /// <summary>
        /// Settings with place 1 off and place 2 on (its own wired input): the DAQ finds place 2's detector by
        /// its place and refreshes it with place 2's parameters.
        /// </summary>
        [Fact]
        public void Place2DetectorIsFoundWithPlace1Off()
        {
            var config = SystemConfigurator.Instance.GetCurrentPlaceChannelConfig();
            DataAquisitionFactory before = MlgInstrument.Instance.Factory;
            config.ForEach(c => c.PlaceConfiguration.IsEnabled = c.PlaceConfiguration.PlaceEnumValue == Places.Place2);
            try
            {
                MlgInstrument.Instance.ResetDaq(new Collection<DataSourceConfiguration>(config));
                DataAquisitionFactory factory = MlgInstrument.Instance.Factory;
                Assert.Null(factory.GetDetector(Places.Place1));
                ProbeDetector detector = factory.GetDetector(Places.Place2);
                Assert.Equal(Places.Place2, detector.Place);
                detector.DetectDebounce = 1;
                factory.SetComponentParams(Places.Place2);
                Assert.Equal(3.0, detector.DetectDebounce);
            }
            finally
            {
                config.ForEach(c => c.PlaceConfiguration.IsEnabled = c.PlaceConfiguration.PlaceEnumValue == Places.Place1);
                MlgInstrument.Instance.StopDAQ();
                if (before != null)
                    MlgInstrument.Instance.StartDAQ(new Collection<DataSourceConfiguration>(config));
                else
                    MlgInstrument.Instance.Factory = null;
            }
        }

        /// <summary>
        /// The measurement interval timers run again when started after a stop (the service stopped and started).
        /// </summary>
        [Fact]
        public void MeasurementIntervalTimersStartAgainAfterAStop()
        {
            InstrumentStateManager.Instance.StartMeasurementIntervalTimers();
            InstrumentStateManager.Instance.StopMeasurementIntervalTimers();
            InstrumentStateManager.Instance.StartMeasurementIntervalTimers();
            Thread.Sleep(20);
            Assert.True(InstrumentStateManager.Instance.GetMeasurementInterval(Places.Place1) > TimeSpan.Zero);
        }

        /// <summary>
        /// Lost samples of a wireless place fill a window; a full window with too many of them signals bad reception,
        /// also after new settings made the window smaller.
        /// </summary>
        [Fact]
        public void BadReceptionIsSignalledAfterTheWindowWasMadeSmaller()
        {
            var initiator = new PlaceInitiator.DriverPlaceInitiator(1, 100, 3, 10) { Place = Places.Place2 };
            int signals = 0;
            initiator.BadReceptionSignal += place => Interlocked.Increment(ref signals);
            initiator.Start();
            try
            {
                // Samples at steps 1 and 12: the ten lost between them fill the window.
                initiator.AddSampleToQueue(new InstrumentSample { Timestamp = 100000 });
                initiator.AddSampleToQueue(new InstrumentSample { Timestamp = 1200000 });
                SpinWait.SpinUntil(() => signals > 0, 5000);
                Assert.Equal(1, signals);

                initiator.ReInitializeMissingSamplesParameters(100, 3, 5);
                // Steps 13 and 14 lost.
                initiator.AddSampleToQueue(new InstrumentSample { Timestamp = 1500000 });
                SpinWait.SpinUntil(() => signals > 1, 5000);
                Assert.True(signals > 1);
            }
            finally
            {
                initiator.Stop();
            }
        }

        /// <summary>
        /// The relays of the lance check: switching takes them a moment, while the place's samples go on.
        /// </summary>
        private sealed class Relay : MlgClientBase, IMlgClientInternal, IDisposable
        {
            public Relay()
            {
                RegisterInterest(typeof(MlgOperationArgumentSetRelayOutput));
                MlgClientManager.Instance.RegisterClient(this, UniqueClientGuid, ClientInterests);
            }

            protected override void InvokeOperations(MlgOperationArgumentBase operationArgument) => Thread.Sleep(50);

            public void Dispose() => MlgClientManager.Instance.UnregisterClient(UniqueClientGuid);
        }

        /// <summary>
        /// One wired sample as the PLC hands it over: channel, timestamp, resistance, temperature (1e-3),
        /// voltage (1e-8 V), state, valid, and the checksum of the ADC settings the module runs with.
        /// </summary>
        private static byte[] Record(int channel, int timestamp, int resistance, int voltage)
        {
            var stream = new MemoryStream();
            using (var w = new BinaryWriter(stream))
            {
                foreach (int value in new[] { channel, timestamp, resistance, 25000, voltage, 0 })
                    w.Write(value);
                w.Write(true);
                w.Write(ConfiguredChecksum(Places.Place1, channel));
            }
            return stream.ToArray();
        }

        /// <summary>The checksum of the settings the instrument configured (SampleSettingsManager keeps them privately).</summary>
        private static ushort ConfiguredChecksum(Places place, int channel)
        {
            var all = (IDictionary)typeof(SampleSettingsManager).GetField("_currentSampleSettings", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var settings = all.Contains(place) ? (IDictionary)all[place] : null;
            return settings != null && settings.Contains(channel) ? ((SampleSettings)settings[channel]).CalculatedChecksum : (ushort)0;
        }

    }
}
