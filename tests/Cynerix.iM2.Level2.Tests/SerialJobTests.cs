using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue;
using Cynerix.iM2.Level2.Entities;
using WirelessReceiver;
using Xunit;

namespace Cynerix.iM2.Level2.Tests
{
    public class SerialJobTests
    {
        /// <summary>
        /// Sets the common line settings on the protocol-specific configuration it is given. The
        /// port name is the pseudo-terminal's slave path.
        /// </summary>
        private static SerialConfiguration Line(SerialConfiguration line, string portName)
        {
            line.Name = "L2 serial";
            line.PortName = portName;
            line.BaudRate = 9600;
            line.DataBits = 8;
            line.StopBits = 1;
            line.AllowsInput = true;
            return line;
        }

        /// <summary>
        /// The payload "T=5" is 0x54 0x3D 0x35. The BCC is the XOR of the payload bytes only, and
        /// goes after or before ETX depending on the protocol.
        /// </summary>
        [Theory]
        [InlineData(typeof(SerialStxEtxBccProtocolConfiguration), new byte[] { 2, 0x54, 0x3D, 0x35, 3, 0x54 ^ 0x3D ^ 0x35 })]
        [InlineData(typeof(SerialStxBccEtxProtocolConfiguration), new byte[] { 2, 0x54, 0x3D, 0x35, 0x54 ^ 0x3D ^ 0x35, 3 })]
        [InlineData(typeof(SerialStxEtxProtocolConfiguration), new byte[] { 2, 0x54, 0x3D, 0x35, 3 })]
        public void NewSampleGoesOutFramedOnTheSerialLine(System.Type kind, byte[] expected)
        {
            using (var cable = new PseudoTerminal())
            {
                var wire = new List<byte>();
                // The list is locked here and in the poll below, because chunks arrive while the
                // test thread reads.
                cable.Received += chunk => { lock (wire) wire.AddRange(chunk); };
                var instrument = new Instrument();
                var telegram = new ValueTelegram { Name = "T1", Value = "T=[Timestamp]", Parser = new FormattedValueTelegramParser() };
                using (instrument.Configure(Line((SerialConfiguration)System.Activator.CreateInstance(kind), cable.SlavePath), telegram, InstrumentOperation.OnNewSample))
                {
                    instrument.Sample(5);
                    // Waits for at least the whole frame. Any extra bytes would make the equality
                    // fail.
                    Assert.Equal(expected, Wait.For(() => { lock (wire) return wire.ToArray(); }, w => w.Length >= expected.Length));
                }
            }
        }

        [Fact]
        public void FramesFromTheLineAreReadAndABadBccIsDropped()
        {
            using (var cable = new PseudoTerminal())
            {
                var instrument = new Instrument();
                var telegram = new ValueTelegram { Name = "T1", Value = "X" };
                using (var manager = instrument.Configure(Line(new SerialStxEtxBccProtocolConfiguration(), cable.SlavePath), telegram, InstrumentOperation.OnNewSample))
                {
                    var read = new ConcurrentQueue<string>();
                    manager.DataRead += (s, e) => read.Enqueue(Encoding.ASCII.GetString(e.DataBuffer));
                    instrument.Sample(1); // opens the line
                    // The leading 0x7F is ignored. Frame "AB" has its BCC off by one bit and is
                    // dropped. "CD" is cut off before its BCC.
                    cable.Write(new byte[] { 0x7F, 2, 0x41, 0x42, 3, 0x41 ^ 0x42 ^ 1, 2, 0x43, 0x44, 3 });
                    // Completes "CD" with its BCC, then sends a whole frame "E", whose BCC is 0x45
                    // itself.
                    cable.Write(new byte[] { 0x43 ^ 0x44, 2, 0x45, 3, 0x45 });
                    Assert.Equal(new[] { "CD", "E" }, Wait.For(() => read.ToArray(), r => r.Length >= 2));
                }
            }
        }
    }
}
