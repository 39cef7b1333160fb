using System;
using System.Linq;
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Instrument.Common.Ads;
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks;
using Cynerix.iM2.Level2.Entities;
using TwinCAT.Ads;
using Xunit;

namespace Cynerix.iM2.Level2.Tests
{
    public class AdsJobTests
    {
        [Theory]
        [InlineData(30851, "MAIN.L2Out")]
        [InlineData(30852, null)]
        public void ResultIsWrittenIntoThePlcRegisters(int adsPort, string outputVar)
        {
            var telegram = new RegisterTelegram { Name = "R1" };
            telegram.DataCollection.Capacity = 8;
            telegram.DataCollection.Add(new ResultBlock { PlaceId = 0, ResultName = "C" });
            var physical = new AdsModbusTcpConfiguration
            {
                Name = "PLC", AdsPort = adsPort, IndexGroup = 0x4020, Offset = 100, OutputVar = outputVar, InputVar = "MAIN.L2In",
                BufferCapacity = 8, AllowsInput = true
            };
            AdsPlc plc = AdsPlc.Local(adsPort);
            Func<byte[]> registers = () => outputVar != null ? plc.GetSymbol(outputVar) : plc.Read(0x4020, 100, 8);
            var instrument = new Instrument();
            using (var manager = instrument.Configure(physical, telegram, InstrumentOperation.OnAnyChange))
            {
                // On connecting, the whole image goes out: the result not there yet (unused: spaces).
                Assert.Equal(new byte[] { 0x20, 0x20, 0x20, 0x20, 0, 0, 0, 0 }, Wait.For(registers, r => r.Length == 8 && r[0] != 0));
                instrument.Result("C", 1.5);
                // 1.5 as a 4-byte float fills the result block. The other 4 bytes of the 8 stay
                // zero.
                byte[] expected = BitConverter.GetBytes(1.5f).Concat(new byte[4]).ToArray();
                Assert.Equal(expected, Wait.For(registers, r => r.SequenceEqual(expected)));

                AdsInputBufferEventArgs input = null;
                // Subscribe before the PLC input changes, so the read is not missed.
                manager.DataRead += (s, e) => input = e as AdsInputBufferEventArgs;
                plc.SetSymbol("MAIN.L2In", new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, Wait.For(() => input, i => i != null)?.DataBuffer);
            }
        }

        [Fact]
        public void AfterATwinCatRestartTheLinkInUseTakesItsInputOnce()
        {
            var telegram = new RegisterTelegram { Name = "R1" };
            telegram.DataCollection.Capacity = 8;
            telegram.DataCollection.Add(new ResultBlock { PlaceId = 0, ResultName = "C" });
            var physical = new AdsModbusTcpConfiguration
            {
                Name = "PLC", AdsPort = 30853, IndexGroup = 0x4020, Offset = 100, OutputVar = "MAIN.L2Out", InputVar = "MAIN.L2In",
                BufferCapacity = 8, AllowsInput = true
            };
            AdsPlc plc = AdsPlc.Local(30853);
            var instrument = new Instrument();
            using (var manager = instrument.Configure(physical, telegram, InstrumentOperation.OnAnyChange))
            {
                // Wait for the first image so the link is up before the restart.
                Wait.For(() => plc.GetSymbol("MAIN.L2Out"), r => r.Length == 8);
                instrument.Restart();
                int reads = 0;
                manager.DataRead += (s, e) => System.Threading.Interlocked.Increment(ref reads);
                plc.SetSymbol("MAIN.L2In", new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
                // reads > 1 must never hold. After 500 ms the count must be exactly 1, so the
                // input is taken once and not once per link.
                Assert.Equal(1, Wait.For(() => reads, r => r > 1, 500));
            }
        }
    }
}
