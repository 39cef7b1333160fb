using System;
using System.Dynamic;
using System.IO;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Sample;
using TwinCAT.Ads;
using Xunit;

namespace Cynerix.MultilabGlobal.Service.Simulation.Tests
{
    /// <summary>
    /// The DDL application as the instrument runs it (the simulator refuses DDL): probe current
    /// samples, the slag and steel contacts as DIO events, the lance positions from the PLC.
    /// </summary>
    [Collection(SettingsCollection.Name)]
    public class DdlTests
    {
        /// <summary>
        /// A fixed dip time keeps the expected timestamps and ticks exact.
        /// </summary>
        private static readonly DateTime Dip = new DateTime(2026, 1, 5, 10, 0, 0);

        public DdlTests()
        {
            // The PLC's lance position buffer: the lance goes down 100 mm/s from 5000 mm at the dip.
            var buffer = new MemoryStream();
            var writer = new BinaryWriter(buffer);
            // 101 entries, 0.1 s apart over 10 s. Each entry is eight shorts for the time (year,
            // month, 0, day, hour, minute, second, millisecond) followed by the position as a
            // double. At 3 s (i = 30) the position is 4700 mm, at 4 s it is 4600 mm.
            for (int i = 0; i <= 100; i++)
            {
                DateTime t = Dip.AddSeconds(i / 10.0);
                foreach (int part in new[] { t.Year, t.Month, 0, t.Day, t.Hour, t.Minute, t.Second, t.Millisecond })
                    writer.Write((short)part);
                writer.Write(5000 - 10.0 * i);
            }
            AdsPlc.Local(801).SetSymbol(".Place2LancePositions", buffer.ToArray());
        }

        [Fact]
        public void SlagAndSteelContactsGiveLevelsAndSlagThickness()
        {
            Measurement measurement = Run(20.0).MeasurementData;

            Assert.Equal(ErrorCode.NO_ERROR, measurement.MeasurementErrorCode);
            // The levels hold the ticks of the contact time itself, not of the DIO time 12 ms
            // later.
            Assert.Equal(Dip.AddSeconds(3).Ticks, Result(measurement, 1, "SLG_LV"));
            Assert.Equal(Dip.AddSeconds(4).Ticks, Result(measurement, 0, "STL_LV"));
            // 5000 - 100 mm/s × 3 s = 4700 for slag and 4600 for steel at 4 s; the thickness is
            // their difference, 100.
            Assert.Equal(4700, Result(measurement, 1, "SLG_LP"), 1);
            Assert.Equal(4600, Result(measurement, 0, "STL_LP"), 1);
            // The 12 ms between a contact and its DIO timestamp.
            Assert.Equal(12, Result(measurement, 1, "SLG_DL"));
            Assert.Equal(100, measurement.CalulatedResults.Single(r => r.Name == "SLG_TH").Value, 1);
        }

        /// <summary>
        /// A supply current above the valid range marks the probe invalid; the measurement ends
        /// without starting, and the later contacts are not taken.
        /// </summary>
        [Fact]
        public void SupplyCurrentOutOfRangeEndsWithoutMeasuring()
        {
            // 40 is above the upper limit of 30 set in TestSettings.
            var app = Run(40.0);

            Assert.False(app.IsValidProbe);
            Assert.False(app.MeasurementStarted);
            Assert.Empty(app.MeasurementData.Channels);
        }

        private static double Result(Measurement measurement, int channel, string name) =>
            measurement.Channels[channel].EvaluatedResults.Single(r => r.Name == name).Value;

        private static DdlApplication.DdlApplication Run(double supplyCurrent)
        {
            var app = new DdlApplication.DdlApplication(Places.Simulation, "H1") { Probe = ProbeType.Ddl, StoreMeasurement = false };
            bool done = false;
            app.ApplicationDone += (p, a) => done = true;
            app.InitializeApplication();
            // At most 300 samples (30 s). The contacts are raised before samples 20 and 30 are
            // passed, with times 1 s ahead of those samples.
            for (int i = 0; !done && i < 300; i++)
            {
                if (i == 20) app.ExternalEventOccured(Contact(ExternalEventType.DDL_Slag, Dip.AddSeconds(3)));
                if (i == 30) app.ExternalEventOccured(Contact(ExternalEventType.DDL_Steel, Dip.AddSeconds(4)));
                var sample = new Sample { Timestamp = Dip.AddSeconds(i / 10.0).Ticks };
                // Two channel values per sample: the supply current, then zero.
                foreach (double value in new[] { supplyCurrent, 0.0 })
                {
                    var channel = SampleValue.NewInstance(ChannelType.Ddl);
                    channel.Value = value;
                    channel.ChannelIsValid = true;
                    sample.Values.Add(channel);
                }
                app.SampleArrived(sample);
            }
            // The application must report done within the 300 samples.
            Assert.True(done);
            return app;
        }

        private static ExternalEvent Contact(ExternalEventType type, DateTime time)
        {
            dynamic info = new ExpandoObject();
            // The DIO time is 12 ms after the contact time; SLG_DL reports this gap.
            info.TimeStampDIO = time.AddMilliseconds(12);
            return new ExternalEvent { EventType = type, Timestamp = time, CustomInformation = info };
        }
    }
}
