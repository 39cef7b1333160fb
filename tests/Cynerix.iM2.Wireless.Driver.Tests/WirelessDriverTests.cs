using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Command;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Exceptions;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Communication;
using Cynerix.iM2.Wireless.Common.Modules;
using WirelessReceiver;
using Xunit;

namespace Cynerix.iM2.Wireless.Driver.Tests
{
    public class WirelessDriverTests : IClassFixture<ReceiverFixture>
    {
        private readonly ReceiverFixture _f;

        public WirelessDriverTests(ReceiverFixture fixture)
        {
            _f = fixture;
        }

        [Fact]
        public void Box_PanIdAndServerMode_AreReadAndSet()
        {
            var driver = _f.Driver;
            Assert.Equal(7, driver.NonVolatilePanId);
#pragma warning disable CS0618 // VolatilePanId is obsolete but still used by 023
            driver.VolatilePanId = 9;
#pragma warning restore CS0618
            Assert.Equal(9, driver.NonVolatilePanId);
            Assert.Equal(7, _f.Box.EepromPanId);
            driver.NonVolatilePanId = 11;
            Assert.Equal(11, _f.Box.EepromPanId);
            Assert.Equal(11, driver.NonVolatilePanId);
            driver.RandomBackOff = RandomBackOff.PacketTimes16;
            Assert.Equal(RandomBackOff.PacketTimes16, driver.RandomBackOff);

            Assert.True(driver.ChangeToServerMode(true));
            Assert.True(_f.Box.ServerMode);
            driver.ChangeToClientMode();
            Assert.False(_f.Box.ServerMode);
            _f.Box.OtherServerActive = true;
            Assert.False(driver.ChangeToServerMode(true));
            _f.Box.OtherServerActive = false;
        }

        [Fact]
        public void NewModule_IsAccepted_AndAnswersPingBatteryCalibration()
        {
            var probe = new ProbeModule(0x123456, 1);
            var module = _f.Accept<IGreyModule>(probe);

            Assert.Equal(ModuleState.Accepted, module.ModuleState);
            Assert.Equal(ProductIdentifier.GreyModule, module.ProductId);
            Assert.Equal(530, module.GetFirmwareAppVersion());
            Assert.Equal("22(01)", probe.Requests[0]);
            Assert.True(_f.Driver.NumberOfConnectedModules >= 1);
            module.Ping();
            Assert.Equal(85, module.GetBatteryStatus(BatteryInformation.StateOfCharge));
            Assert.Equal(3700, module.GetBatteryStatus(BatteryInformation.Voltage));
            var calibration = module.GetCalibrationData(1, GainValue.x8);
            Assert.Equal(probe.Calibration[Tuple.Create((byte)1, (byte)3)], Tuple.Create(calibration.OffsetCorrection, calibration.GainCorrection));
        }

        [Fact]
        public void ErrorCodeInReply_FailsTheRequest()
        {
            var probe = new ProbeModule(0x123457, 1);
            var module = _f.Accept<IGreyModule>(probe);
            probe.ErrorCodes[0x6A] = 3;
            var ex = Assert.Throws<ResponseException>(() => module.GetBatteryStatus(BatteryInformation.StateOfCharge));
            Assert.Contains("Error: 3", ex.Message);
        }

        [Fact]
        public void Samples_ArriveWithTimeSynchronisedTimestamps()
        {
            var module = _f.Accept<IOrangeModule>(new ProbeModule(0x123458, 3));
            Assert.Throws<WirelessDriverException>(() => module.SetDLL(true, 100, 100));
            for (int i = 0; i < 4; i++)
                module.TimeProbe();

            Sample sample = null;
            var receivedAt = DateTime.MinValue;
            var received = new ManualResetEventSlim();
            module.NewSample += (o, e) => { if (!received.IsSet) { sample = e.Value; receivedAt = DateTime.Now; received.Set(); } };
            Assert.True(received.Wait(2000));
            Assert.Equal(21.5f, sample.CjTemp);
            Assert.Equal(409600, sample.Channels[0].Voltage);
            var translated = module.TranslateTimeStamp(sample.Timestamp);
            Assert.InRange((receivedAt - translated).TotalMilliseconds, -100, 300);
            module.SetDLL(true, 100, 100);
        }

        [Theory]
        [InlineData(50, 0)]     // kept
        [InlineData(1050, -4)]  // roundtrip over 98 ms (its Milliseconds part is only 50): skipped
        public void TimeProbe_IsKeptOnlyWithShortRoundtrip(int roundtripMs, int expected)
        {
            var command = new GetTimeProbeCommand();
            command.CreateRequestSequenceNumber(1);
            var to = BitConverter.GetBytes(DateTime.Now.AddMilliseconds(-roundtripMs).ToBinary());
            command.ReceivedData = new byte[] { 1, 0 }.Concat(to).Concat(BitConverter.GetBytes(1000)).ToArray();
            Assert.Equal(expected, new TimeSyncDriver().AddTimeProbe(command.Parse()));
        }

        [Fact]
        public void TimeProbesWithOneModuleStamp_FailTheTranslation_AndLeaveTheSharedLockFree()
        {
            var timeSync = new TimeSyncDriver();
            for (int i = 0; i < 2; i++)
            {
                var command = new GetTimeProbeCommand();
                command.CreateRequestSequenceNumber(1);
                var to = BitConverter.GetBytes(DateTime.Now.AddMilliseconds(-50).ToBinary());
                command.ReceivedData = new byte[] { 1, 0 }.Concat(to).Concat(BitConverter.GetBytes(1000)).ToArray();
                Assert.Equal(0, timeSync.AddTimeProbe(command.Parse()));
            }
            Assert.Throws<DivideByZeroException>(() => timeSync.TranslateTimestamp(1000, out _));
            // The lock is shared by every driver, so another thread must still get it.
            Assert.True(Task.Run(() => new TimeSyncDriver().TpSendCount).Wait(2000));
        }

        [Theory]
        [InlineData(0x123459u, 1)] // grey: bootloader takes the obsolete commands (no sequence byte)
        [InlineData(0x12345Au, 3)] // orange: next generation commands
        public void FirmwareUpdate_FromEfwFile_ProgramsTheImage(uint mac, byte productId)
        {
            var probe = new ProbeModule(mac, productId);
            var module = _f.Accept<IColorModule>(probe);
            var code = new byte[64 * 40 + 10]; // 41 blocks: block numbers wrap after 31
            new Random(mac.GetHashCode()).NextBytes(code);
            var path = Path.Combine(Path.GetTempPath(), mac.ToString("X") + ".efw");
            var image = EfwImage.Write(path, 0x8000, code);
            var lost = 0;
            module.ConnectionLost += (o, e) => Interlocked.Increment(ref lost);

            module.ProgramFirmware(path);

            Assert.Equal(image, probe.ProgrammedImage);
            Assert.Equal(41, probe.Requests.Count(r => r.StartsWith("32"))); // no block sent twice: no reply missed
            Assert.Equal(ModuleState.Deprecated, module.ModuleState);
            Assert.Contains(probe.Requests, r => r.StartsWith("38"));
            File.Delete(path);
            // The update ends with one connection lost; its timer, restarted by the replies, raises no second one.
            Thread.Sleep(11000);
            Assert.Equal(1, lost);
        }

        [Fact]
        public void FirmwareUpdate_ModuleGoingToSleep_EndsTheUpdate()
        {
            var probe = new ProbeModule(0x12345C, 3);
            var module = _f.Accept<IColorModule>(probe);
            var path = Path.Combine(Path.GetTempPath(), "12345C.efw");
            EfwImage.Write(path, 0x8000, new byte[64 * 40]);
            int lost = 0, asleep = 0;
            module.ConnectionLost += (o, e) => Interlocked.Increment(ref lost);
            module.GoingToSleep += (o, e) => Interlocked.Increment(ref asleep);
            int blocks = 0;
            // The module goes to sleep as its fifth block comes in.
            _f.Box.Trace = line => { if (line.StartsWith("12345C <- 32") && ++blocks == 5) probe.GoToSleep(); };

            var watch = Stopwatch.StartNew();
            Assert.Throws<WirelessDriverException>(() => module.ProgramFirmware(path));
            _f.Box.Trace = null;
            // The update stops at its next request instead of running out its retries, and ends as going to sleep only.
            Assert.InRange(watch.Elapsed.TotalSeconds, 0, 10);
            Thread.Sleep(500);
            Assert.Equal(0, lost);
            Assert.Equal(1, asleep);
            File.Delete(path);
        }

        [Fact]
        public void SilentModule_RaisesConnectionLost()
        {
            var probe = new ProbeModule(0x12345B, 1);
            var module = _f.Accept<IGreyModule>(probe, maxMissingSamples: 5);
            var lost = new ManualResetEventSlim();
            module.ConnectionLost += (o, e) => lost.Set();
            Assert.False(lost.Wait(1000));
            probe.Silent = true;
            Assert.True(lost.Wait(2000));
            Assert.Equal(ModuleState.Deprecated, module.ModuleState);
        }
    }
}
