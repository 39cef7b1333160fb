using System;
using System.Linq;
using AnybusModule;
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks;
using Cynerix.iM2.Level2.Entities;
using Xunit;

namespace Cynerix.iM2.Level2.Tests
{
    public class AnybusJobTests
    {
        [Theory]
        [InlineData(155)] // EtherNet/IP M40
        [InlineData(5)] // PROFIBUS
        public void ResultGoesOutAsProcessDataOfTheModule(ushort networkType)
        {
            using (var module = new AbccModule(networkType))
            {
                var telegram = new RegisterTelegram { Name = "R1" };
                // A 128-byte image: the 4-byte result, then 124 zero bytes.
                telegram.DataCollection.Capacity = 128;
                telegram.DataCollection.Add(new ResultBlock { PlaceId = 0, ResultName = "C" });
                // PROFIBUS is addressed by node id, EtherNet/IP by IP address and mask.
                PhysicalConfiguration physical = networkType == 5
                    ? (PhysicalConfiguration)new HmsProfibusConfiguration { Name = "ABCC", PortName = module.PortName, NodeId = 17 }
                    : new HmsEtherNetIpConfiguration { Name = "ABCC", PortName = module.PortName, IPAddress = "10.1.2.4", SubnetMask = "255.0.0.0" };
                var instrument = new Instrument();
                using (instrument.Configure(physical, telegram, InstrumentOperation.OnAnyChange))
                {
                    // Module start-up can be slow, so allow up to 20 s.
                    Assert.Equal(AbccModule.ProcessActive, Wait.For(() => module.State, s => s == AbccModule.ProcessActive, 20000));
                    instrument.Result("C", 1.5);
                    byte[] expected = BitConverter.GetBytes(1.5f).Concat(new byte[124]).ToArray();
                    Assert.Equal(expected, Wait.For(() => module.WriteData, d => d.SequenceEqual(expected)));
                }
            }
        }
    }
}
