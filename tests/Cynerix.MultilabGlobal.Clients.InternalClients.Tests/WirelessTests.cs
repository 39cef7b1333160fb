using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Driver;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.InternalClients;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Place;
using WirelessReceiver;
using Xunit;

/// <summary>
/// A wireless place: a lance module behind the receiver box stand-in (pseudo-terminal) and the iM2 wireless driver.
/// </summary>
[Collection("Level2")]
public class WirelessTests
{
    private sealed class NoInstrument : InstrumentBase
    {
        public override void InitializeInstrument(System.Collections.ObjectModel.Collection<Cynerix.MultilabGlobal.Service.General.DataEntities.DataSourceConfiguration> config, bool startBeckhoffCommunication = false, bool simulateMeasurements = false) { }
        public override void DestroyInstrument() { }
        public override void ExternalEventOccured(Places place, ExternalEvent occuredEvent) { }
        public override void ProbeRemovalByExternalApplication(Places place) { }
    }

    [Theory]
    [InlineData(3)] // orange: settings checksum in the Tier123 layout
    [InlineData(1)] // grey: the other layout, with the unsigned burnout voltage
    public void ModuleSamplesReachTheService(byte productId)
    {
        using (var box = new ReceiverBox(7))
        using (var recorder = new Recorder(typeof(MlgOperationArgumentWirelessModuleState)))
        {
            IWirelessDriver driver = WirelessDriverFactory.Instance.GetDriver(new SerialSettings(box.PortName));
            var applications = new ConcurrentDictionary<Places, ApplicationBase>();
            InstrumentBase instrument = new NoInstrument();
            var wireless = new MlgClientWirelessSteel(driver, box.PortName, 7, ref applications, ref instrument);
            var samples = new BlockingCollection<InstrumentSample>();
            wireless.NewSampleReceived += (place, sample) => { if (place == Places.Place1) samples.Add(sample); };
            try
            {
                wireless.AddPlace(Places.Place1);
                // A thermocouple module asking for place 1.
                box.AddModule(new ProbeModule(0x1234, productId, 0) { ChannelVoltages = new[] { 409600, 204800 } });

                Assert.True(samples.TryTake(out InstrumentSample first, 10000), "no sample");
                Assert.Equal(0.004096, first.Values[0].Voltage, 6);
                Assert.Equal(0.002048, first.Values[1].Voltage, 6);
                // Once configured (type K), the samples carry the checksum of the settings the module was given:
                // valid, and their temperatures follow the voltages. The channels take their settings one after the
                // other: a sample may have the first channel valid and not yet the second.
                InstrumentSample configured = null;
                Assert.True(SpinWait.SpinUntil(() => samples.TryTake(out configured, 100) && configured.Values[0].Temperature < 1000 && configured.Values.All(v => v.IsValid), 10000), "no valid temperature");
                Assert.Equal(new[] { 100.0, 50.6 }, configured.Values.Select(v => Math.Round(v.Temperature, 1)));
                Assert.True(Level2Fixture.WaitFor(() => recorder.Of<MlgOperationArgumentWirelessModuleState>().Any(s => s.Place == Places.Place1 && s.State == WirelessPlaceState.Online)));
            }
            finally
            {
                wireless.Dispose();
                driver.Dispose();
            }
        }
    }
}
