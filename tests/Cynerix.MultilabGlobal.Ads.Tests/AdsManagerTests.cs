using System;
using System.IO;
using System.Linq;
using System.Threading;
using Cynerix.MultilabGlobal.Ads.Enums;
using Cynerix.MultilabGlobal.Ads.EventsArgs;
using Cynerix.MultilabGlobal.Service.General.Beckhoff;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Sample;
using TwinCAT.Ads;
using Xunit;

namespace Cynerix.MultilabGlobal.Ads.Tests
{
    /// <summary>
    /// AdsManager against the in-process PLC of stubs/TwinCAT.Ads (port 801, the PLC runtime), which plays the PLC side.
    /// </summary>
    public class AdsManagerTests
    {
        private static readonly AdsPlc Plc = AdsPlc.Local(801);

        private static byte[] Bytes(Action<BinaryWriter> write)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
                write(writer);
            return stream.ToArray();
        }

        // A PLC TIMESTRUCT as the parsers read it: year, month, (day of week, day), hour, minute, second, millisecond.
        private static void WriteTime(BinaryWriter w, DateTime t)
        {
            foreach (int part in new[] { t.Year, t.Month, 0, t.Day, t.Hour, t.Minute, t.Second, t.Millisecond })
                w.Write((short)part);
        }

        // One wired record: channel, timestamp, resistance, temperature (1e-3), voltage (1e-8 V), state, valid, settings.
        private static void WriteWired(BinaryWriter w, int channel, int timestamp, int microVolt)
        {
            foreach (int value in new[] { channel, timestamp, 100, 1550000, microVolt * 100, 0 })
                w.Write(value);
            w.Write(true);
            w.Write((ushort)7);
        }

        [Fact]
        public void BathLevelEmfBufferOfAPlaceComesOutAsIndexedSamples()
        {
            Plc.SetSymbol(".OUT_BATHLEVEL_EMF_BUFFER[1]", Bytes(w =>
            {
                for (int ts = 10; ts <= 40; ts += 10)
                {
                    WriteTime(w, new DateTime(2020, 5, 6, 7, 8, 9, ts));
                    // timestamp; V0, T0, R0; V1 (int.MaxValue: the PLC's marker at 30), T1, R1; lance position
                    foreach (int value in new[] { ts, 1000000, 1500000 + ts, 10, ts == 30 ? int.MaxValue : 2000000 + ts, 0, 20 })
                        w.Write(value);
                    w.Write(1.25 * ts);
                }
            }));

            TimeAwareSample[] buffered = AdsManager.GetWiredBathLevelEmfSamples(Places.Place2, 10, 30);
            Sample[] samples = AdsManager.IndexBathLevelEmfSamples(buffered, 1.0);

            Assert.Equal(new[] { 20, 30 }, buffered.Select(s => s.Timestamp));
            Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9, 20), buffered[0].SampleTime);
            Assert.Equal(new[] { 1.004, 1.008 }, samples.Select(s => s.SampleIndex));
            Sample first = samples[0];
            Assert.Equal(20, first.Timestamp);
            Assert.Equal(1500.020, first.Values.OfType<TmpSampleValue>().Single().Value, 6);
            Assert.Equal(20.0002, first.Values.OfType<EmfSampleValue>().Single().Value, 6);
            Assert.Equal(25.0, first.Values.OfType<LancePositionSampleValue>().Single().Value);
            Assert.Equal(int.MaxValue, samples[1].Values.OfType<EmfSampleValue>().Single().Value);
        }

        [Fact]
        public void DdlBufferPairsChannelsAndStopsAtTheFirstUnpairedSample()
        {
            Plc.SetSymbol(".OUT_DDL_BUFFER_PLACE1", Bytes(w =>
            {
                WriteWired(w, 0, 5, 11000);
                WriteWired(w, 1, 5, 300);
                WriteWired(w, 0, 6, 22000);
                WriteWired(w, 1, 6, 400);
                WriteWired(w, 0, 7, 33000);
            }));

            var samples = AdsManager.GetWiredDDLSamples(Places.Place1, 1.0);

            Assert.Equal(new[] { 0.004, 0.008 }, samples.Select(s => s.SampleIndex));
            // channel 0: voltage / 110 * 1000; its channel-1 companion: the voltage
            Assert.Equal(new[] { 0.1, 0.0003 }, samples[0].Values.Select(v => Math.Round(v.Value, 9)));
            Assert.Equal(new[] { 0.2, 0.0004 }, samples[1].Values.Select(v => Math.Round(v.Value, 9)));
        }

        [Fact]
        public void AFullDdlBufferIsReadToItsLastRecord()
        {
            // 5000 records: 2500 pairs of channel 0 and channel 1
            Plc.SetSymbol(".OUT_DDL_BUFFER_PLACE2", Bytes(w =>
            {
                for (int ts = 1; ts <= 2500; ts++)
                {
                    WriteWired(w, 0, ts, 11000);
                    WriteWired(w, 1, ts, 300);
                }
            }));

            var samples = AdsManager.GetWiredDDLSamples(Places.Place2, 100.0);

            Assert.Equal(2500, samples.Count);
            Assert.Equal(2500, samples.Last().Timestamp);
        }

        [Fact]
        public void LancePositionIsInterpolatedBetweenBufferedPositions()
        {
            var t0 = new DateTime(2021, 1, 2, 3, 4, 5, 0);
            Plc.SetSymbol(".OUT_LANCE_POSITIONS", Bytes(w =>
            {
                WriteTime(w, t0);
                w.Write(2.0);
                WriteTime(w, t0.AddMilliseconds(200));
                w.Write(4.0);
            }));

            Assert.Equal(3.0, AdsManager.GetLancePosition(".OUT_LANCE_POSITIONS", t0.AddMilliseconds(100)), 9);
            Assert.Equal(3.5, AdsManager.GetLancePosition(".OUT_LANCE_POSITIONS", t0.AddMilliseconds(150)), 9);
            Assert.True(double.IsNaN(AdsManager.GetLancePosition(".OUT_LANCE_POSITIONS", t0.AddSeconds(1))));
        }

        [Fact]
        public void WiredSampleNotificationReachesItsSubscriber()
        {
            var received = new BlockingCollectionOf<BeckhoffSample>();
            int handle = AdsManager.AddDeviceNotification(801, ".OUT_WIRED_SAMPLE", 27, TransferMode.OnChange, 0, 0, typeof(BeckhoffSample));
            AdsManager.AdsNotification(801, (sender, e) =>
            {
                if (e.NotificationHandle == handle)
                    received.Add(AdsManager.GetWiredBeckhoffSample(e));
            });

            Plc.SetSymbol(".OUT_WIRED_SAMPLE", Bytes(w => WriteWired(w, 1, 4711, 250)));

            BeckhoffSample sample = received.Take();
            Assert.Equal(1, sample.ChannelNumber);
            Assert.Equal(4711, sample.Timestamp);
            Assert.Equal(0.00025, sample.Voltage, 9);
            Assert.Equal(1550.0, sample.Temperature, 9);
            Assert.True(sample.IsValid);
            Assert.Equal(7, sample.Settings);
        }

        [Fact]
        public void OutputWritesLandInThePlc()
        {
            AdsManager.WriteAny(801, ".IN_LAMP_RED", true);
            AdsManager.WriteAny(801, 0xF030, 4, (ushort)0x1234);
            AdsManager.WriteBathLevelEmfStructMinimumThreshold(801, ".IN_EMF_MINIMUM", true, 1500);

            Assert.Equal(new byte[] { 1 }, Plc.GetSymbol(".IN_LAMP_RED"));
            Assert.Equal(new byte[] { 0x34, 0x12 }, Plc.Read(0xF030, 4, 2));
            Assert.Equal(new byte[] { 1, 0xDC, 0x05, 0, 0 }, Plc.GetSymbol(".IN_EMF_MINIMUM"));
            Assert.Equal(true, AdsManager.ReadAny(801, ".IN_LAMP_RED", typeof(bool)));
        }

        [Fact]
        public void AStoppedPlcIsPutInRunModeWhenItsClientIsOpened()
        {
            ClientFactory.Instance.CloseClient(801);
            Plc.State = new TwinCAT.Ads.StateInfo(AdsState.Stop, 0);

            ClientFactory.Instance.RetrieveClient(801);

            Assert.Equal(AdsState.Run, Plc.State.AdsState);
        }

        private class BlockingCollectionOf<T> : System.Collections.Concurrent.BlockingCollection<T>
        {
            public new T Take()
            {
                Assert.True(TryTake(out T item, 5000), "nothing received");
                return item;
            }
        }
    }
}
