using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using AnybusModule;
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.DataHandling;
using Xunit;

// One driver at a time: the driver's provider and logger are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cynerix.iM2.Hardware.Anybus.Tests
{
    public sealed class AnybusDriverTests : IDisposable
    {
        /// <summary>
        /// 147 = 0x93, the module ID the identification log shows as "0093h".
        /// </summary>
        private const ushort ModbusTcpM40 = 147, EthernetIpM40 = 155, Profibus = 5;
        private readonly List<string> _log = new List<string>();
        private AbccModule _module;
        private IAnybusDriver _driver;

        /// <summary>Starts the stand-in and a driver on its port; waits for PROCESS_ACTIVE.</summary>
        private void Start(ushort networkType, IAnybusModuleConfiguration configuration)
        {
            _module = new AbccModule(networkType);
            _driver = new AnybusDriverFactory().Create(new AnybusConfiguration
            {
                PortName = _module.PortName,
                ModuleConfiguration = configuration,
                Logger = new ListLogger(_log)
            });
            // The input and output fields are sized from the configuration before Start, and Start
            // needs them.
            _driver.InitializeInputFields(configuration.InputBufferSize);
            _driver.InitializeOutputFields(configuration.OutputBufferSize);
            _driver.Start();
            // Uses the default 15 s of Until.
            Until(() => _module.State == AbccModule.ProcessActive, "module never reached PROCESS_ACTIVE");
        }

        /// <summary>
        /// Polls every 20 ms. The deadline is checked only after a failed check, so a condition
        /// true on the last poll still passes.
        /// </summary>
        private static void Until(Func<bool> condition, string failure, int timeoutMs = 15000)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, failure);
                Thread.Sleep(20);
            }
        }

        private bool Logged(string text)
        {
            // The logger adds under the same lock, so reading and logging do not overlap.
            lock (_log) return _log.Any(line => line.Contains(text));
        }

        [Fact]
        public void Start_InitialisesModuleAndReadsIdentification()
        {
            Start(ModbusTcpM40, new ModbusTcpConfiguration(IPAddress.Parse("192.168.0.10"), IPAddress.Parse("255.255.255.0"), true, 8, 8));

            // On failure the whole log is shown as the assertion message.
            Assert.True(Logged("Identification complete -> Connected module: ModbusTcp M40 (ID: 0093h, serial number: 12345678, firmware: 1.5)"
                + " MAC port 1: 00-30-11-0A-BC-00, MAC port 2: 00-30-11-0A-BC-02"), string.Join("\n", _log));
            Assert.Equal(2000, _module.WatchdogTimeout);
            Assert.Equal(8, _module.WriteSize);
            Assert.Equal(8, _module.ReadSize);
            Assert.True(Logged("Setup complete"));
        }

        /// <summary>
        /// Each case names the configuration instance and its expected bytes: the IP for Modbus
        /// TCP, the mask for EtherNet/IP, and node 17 for PROFIBUS.
        /// </summary>
        public static IEnumerable<object[]> NetworkTypes => new[]
        {
            new object[] { ModbusTcpM40, new ModbusTcpConfiguration(IPAddress.Parse("10.1.2.3"), IPAddress.Parse("255.255.0.0")), 3, new byte[] { 10, 1, 2, 3 } },
            new object[] { EthernetIpM40, new EthernetIpConfiguration(IPAddress.Parse("10.1.2.4"), IPAddress.Parse("255.0.0.0"), 16, 16, 100, 150), 4, new byte[] { 255, 0, 0, 0 } },
            new object[] { Profibus, new ProfibusConfiguration(17, 4, 4), 1, new byte[] { 17 } },
        };

        [Theory, MemberData(nameof(NetworkTypes))]
        public void Setup_ConfiguresNetworkType(ushort networkType, IAnybusModuleConfiguration configuration, int instance, byte[] expected)
        {
            Start(networkType, configuration);

            Assert.Equal(expected, _module.Configuration((ushort)instance));
            // The module's write size must equal the configured output buffer size.
            Assert.Equal(configuration.OutputBufferSize, _module.WriteSize);
        }

        [Fact]
        public void ProcessData_ReachesModuleAndComesBack()
        {
            Start(ModbusTcpM40, new ModbusTcpConfiguration(IPAddress.Parse("192.168.0.10"), IPAddress.Parse("255.255.255.0"), true, 8, 8));
            var received = new List<byte[]>();
            // The event bytes are copied so that what was recorded is kept as it was raised.
            _driver.DataReceived += (s, e) => { lock (received) received.Add((byte[])e.Value.Clone()); };

            _driver.SetOutputData(Encoding.ASCII.GetBytes("TEL01:42"));
            _module.InputData = Encoding.ASCII.GetBytes("ET0L:124");

            // Modbus registers go high byte first, so each byte pair is swapped on the way.
            Until(() => Encoding.ASCII.GetString(_module.WriteData) == "ET0L:124", "output data did not reach the module");
            Until(() => { lock (received) return received.Any(d => Encoding.ASCII.GetString(d) == "TEL01:42"); }, "input data not raised");
        }

        [Fact]
        public void CrcErrorAndSilentModule_AreReportedAndRecovered()
        {
            Start(ModbusTcpM40, new ModbusTcpConfiguration(IPAddress.Parse("192.168.0.10"), IPAddress.Parse("255.255.255.0"), true, 8, 8));

            // Only the next reply is corrupted. After the CRC error is logged, at least four more
            // telegrams must follow.
            _module.CorruptNextReply();
            Until(() => Logged("CRC failure"), "CRC error not reported");
            var telegrams = _module.Telegrams;
            Until(() => _module.Telegrams > telegrams + 3, "communication did not go on after the CRC error");

            // Silence must be reported as a lost connection. Once the module answers again, the
            // driver reconnects and telegrams resume.
            _module.Silent = true;
            Until(() => Logged("Lost connection with Anybus module."), "silent module not reported");
            _module.Silent = false;
            Until(() => Logged("Reconnected successfully."), "communication not rebooted");
            telegrams = _module.Telegrams;
            Until(() => _module.Telegrams > telegrams + 3, "communication did not resume");
        }

        public void Dispose()
        {
            // Start may not have run or may have failed, so either field can be null. The driver
            // goes before the module it talks to.
            _driver?.Dispose();
            _module?.Dispose();
        }

        private sealed class ListLogger : IAnybusLogger
        {
            private readonly List<string> _lines;

            public ListLogger(List<string> lines)
            {
                _lines = lines;
            }

            private void Add(string format, object[] args)
            {
                // Only messages with arguments go through string.Format, so braces in a plain
                // message never make it throw.
                lock (_lines) _lines.Add(args.Length == 0 ? format : string.Format(format, args));
            }

            public void Info(string messageFormat, params object[] args) => Add(messageFormat, args);
            public void Warning(string messageFormat, params object[] args) => Add(messageFormat, args);
            public void Exception(Exception exception, string messageFormat, params object[] args) => Add(messageFormat + " " + exception, args);
            public void Trace(string messageFormat, params object[] args) => Add(messageFormat, args);
        }
    }
}
