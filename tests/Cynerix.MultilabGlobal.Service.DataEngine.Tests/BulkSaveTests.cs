using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity.Core.EntityClient;
using System.Linq;
using Cynerix.iM2.BL;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Xunit;

namespace Cynerix.MultilabGlobal.Service.DataEngine.Tests
{
    /// <summary>
    /// A row of MLGDB's Sample table as the entity of an EF model (MLGDBEntities.*), the way 013's
    /// callers hand their entities to SqlBaseFacade.BulkSave.
    /// </summary>
    public class Sample
    {
        public int SampleId { get; set; }
        public int ChannelId { get; set; }
        public decimal SampleIndex { get; set; }
        public long TimeStamp { get; set; }
        public double Value { get; set; }
        public double OriginalValue { get; set; }
        public bool IsValid { get; set; }
    }

    public class BulkSaveTests : IClassFixture<ScriptedDatabase>
    {
        public BulkSaveTests(ScriptedDatabase db)
        {
            // DataManager keeps the host in a static, so each test class points it back at its own
            // server.
            DataManager.DataSourceLocation = db.Host;
            // The EF connection string can name the stand-in's port only once it runs (Mono leaves the
            // loaded section writable).
            ConnectionStringSettings entities = ConfigurationManager.ConnectionStrings["MLGDBEntities"];
            // Swaps in the provider part only, keeping the EF metadata and provider name from the
            // configured string.
            entities.ConnectionString = new EntityConnectionStringBuilder(entities.ConnectionString) { ProviderConnectionString = DataManager.GetConnectionString() }.ConnectionString;
        }

        [Fact]
        public void BulkSavedSamplesAreReadBackWithTheirChannel()
        {
            Measurement measurement = new Measurement
            {
                Timestamp = DateTime.Now, HeatNumber = "H0815", ProbeType = Cynerix.MultilabGlobal.Service.General.Probe.ProbeType.Celox,
                UsedParamSetId = 1, UsedPlaceConfigSetId = 1, ApplicationDisplayName = "Celox", MeasurementPlace = Places.Place1,
                TempMode = TemperatureMode.GetById(1)
            };
            Channel channel = new Channel { ChannelNumber = 0, ChannelType = ChannelType.Tmp };
            measurement.AddChannel(channel);
            // Saving first gives the channel the database id the samples refer to.
            measurement.SaveMeasurement();

            List<Sample> samples = new[] { 0.1m, 0.2m, 0.3m }.Select((index, n) =>
                new Sample { ChannelId = channel.ChannelId, SampleIndex = index, TimeStamp = n, Value = 1500 + n, OriginalValue = 1490 + n, IsValid = true }).ToList();
            string error = new SqlBaseFacade("MLGDBEntities").BulkSave(samples);
            // BulkSave reports failure as returned text. Empty means success, and the text becomes
            // the assertion message.
            Assert.True(error == "", error);

            List<ChannelSample> saved = ChannelSample.GetByChannelId(channel.ChannelId, ChannelType.Tmp, 0);
            // Decimal indexes 0.1m..0.3m come back as doubles.
            Assert.Equal(new[] { 0.1, 0.2, 0.3 }, saved.Select(s => s.SampleIndex));
            Assert.Equal(new[] { 1500d, 1501d, 1502d }, saved.Select(s => s.Value.Value));
        }
    }
}
