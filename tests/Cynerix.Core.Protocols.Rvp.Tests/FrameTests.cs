using System;
using System.Collections.Generic;
using System.Diagnostics;
using Cynerix.Core.Protocols.Rvp;
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Protocols.Rvp.Commands.V2;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Xunit;

namespace Cynerix.Core.Protocols.Rvp.Tests
{
    public class FrameTests : IRvpLogger
    {
        public static IEnumerable<object[]> Commands => new[]
        {
            new object[] { new StartMeasurementCommand(1, 200, new DateTime(2024, 3, 9, 14, 5, 59), "‹ A12-345") },
            new object[] { new SampleRateCommand(2, TimeSpan.FromMilliseconds(250)) },
            new object[] { new SamplingConfigurationCommand(1, new[] { new ChannelConfiguration(1), new ChannelConfiguration(7) }) },
            new object[] { new SampleCommand(1, 7, -1612.25f) },
            new object[] { new WarningCommand(1, 7) },
            new object[] { new ResultCommand(1, "C", "%", 0.0421f, ResultState.Invalid, ResultColor.Red, 4) },
            new object[] { new ChartConfigurationCommand(1, new XAxisConfiguration(-5, 300, "t", "s", XAxisLabelFormat.Time, AxisOverflowMode.Scroll), new[] { new YAxisConfiguration(0, 7, -1700, 1700, true) }) },
            new object[] { new ProbeTypeCommand(1, ProbeType.WioT100) },
            new object[] { new SetHeatNumberCommand(1, "H4711", true) },
        };

        [Theory]
        [MemberData(nameof(Commands))]
        public void EveryCommandReadsBackFromItsOwnFrame(IRvpSerializableCommand command)
        {
            // The trailing 0xEE plays the next frame's first byte. Reading must take exactly this
            // frame's bytes and leave 0xEE behind.
            var buffer = new List<byte>(command.GetNetworkBytes()) { 0xEE };

            // The first byte of the buffer is the command byte that selects the command to read.
            Assert.True(new CommandFactory().TryCreate(buffer[0], buffer, this, out var read));

            Assert.Equal((object)command, read);
            Assert.Equal(new byte[] { 0xEE }, buffer);
        }

        [Fact]
        public void AChartAnnotationSplitAcrossReadsWaitsForItsLastByte()
        {
            var annotation = new ChartResultAnnotationCommand(1, 0, "Slag", "mm", 2.5f, 4f);
            var frame = ((IRvpSerializableCommand)annotation).GetNetworkBytes();
            var buffer = new List<byte>(frame);
            buffer.RemoveAt(buffer.Count - 1);

            // With the last byte missing, TryCreate must return false. As the second call shows,
            // it must also leave the bytes in the buffer for the next attempt.
            Assert.False(new CommandFactory().TryCreate(buffer[0], buffer, this, out _));

            buffer.Add(frame[frame.Length - 1]);
            Assert.True(new CommandFactory().TryCreate(buffer[0], buffer, this, out var read));
            Assert.Equal((object)annotation, read);
        }

        /// <summary>
        /// This test class is its own logger and discards everything.
        /// </summary>
        void IRvpLogger.LogData(TraceEventType eventType, string message)
        {
        }
    }
}
