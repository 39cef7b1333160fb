using System.Net;
using System.Net.Sockets;
using System.Text;
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue;
using Cynerix.iM2.Level2.Entities;
using Xunit;

namespace Cynerix.iM2.Level2.Tests
{
    public class TcpJobTests
    {
        /// <summary>
        /// STX and ETX come from the [CC:...] tokens, so the frame for 1234 is 8 bytes: STX,
        /// "T=1234", ETX.
        /// </summary>
        private static ValueTelegram SampleTelegram()
            => new ValueTelegram { Name = "T1", Value = "[CC:STX]T=[Timestamp][CC:ETX]", Parser = new FormattedValueTelegramParser() };

        [Fact]
        public void NewSampleReachesTheLevel2ServerOnLoopback()
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            var instrument = new Instrument();
            var physical = new TcpIpClientConfiguration("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port);
            using (instrument.Configure(physical, SampleTelegram(), InstrumentOperation.OnNewSample))
            {
                instrument.Sample(1234);
                // Blocks until the manager's client has connected.
                using (TcpClient peer = server.AcceptTcpClient())
                    Assert.Equal("\u0002T=1234\u0003", Encoding.ASCII.GetString(Wait.Read(peer.GetStream(), 8)));
            }
            server.Stop();
        }

        [Fact]
        public void ASmallValueGoesOutAsItsFloatNotAsNaN()
        {
            var telegram = new ValueTelegram { Name = "T1", Value = "[Voltage:FH]", Parser = new FormattedValueTelegramParser() };
            var data = new Cynerix.iM2.Level2.DataLayer.Data();
            data.AddSample(new Cynerix.iM2.Fiber.Common.FiberSample { Voltage = 0.000025 });
            // BitConverter gives machine byte order. Reversed on a little-endian machine, it is
            // the float MSB first, which [Voltage:FH] is expected to produce.
            byte[] expected = System.BitConverter.GetBytes(0.000025f);
            System.Array.Reverse(expected);
            Assert.Equal(expected, telegram.Parser.Parse(telegram, data));
        }

        [Fact]
        public void AsServerAConnectedClientReceivesTheTelegram()
        {
            // Chosen in advance because the server configuration needs a fixed port.
            int port = Wait.FreePort();
            var instrument = new Instrument();
            var physical = new TcpIpServerConfiguration { Name = "L2", IP = "127.0.0.1", Port = port, ReadBufferSize = 1024, MaxConnections = 2 };
            using (instrument.Configure(physical, SampleTelegram(), InstrumentOperation.OnNewSample))
            using (var peer = new TcpClient())
            {
                peer.Connect(IPAddress.Loopback, port);
                // A plain 300 ms pause, since done is never true, so the server has registered the
                // client before the telegram goes out.
                Wait.For(() => 0, _ => false, 300);
                instrument.Sample(77);
                // 6 bytes: STX, "T=77", ETX.
                Assert.Equal("\u0002T=77\u0003", Encoding.ASCII.GetString(Wait.Read(peer.GetStream(), 6)));
            }
        }
    }
}
