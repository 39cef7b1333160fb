using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Cynerix.IoT.CloudMessages;
using Cynerix.IoT.CloudMessages.NewtonsoftSerialization;
using Cynerix.MultilabGlobal.Service.General.Cloud;
using Cynerix.MultilabGlobal.Service.General.Cloud.Configuration.Mapping;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Module;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Xunit;

namespace Cynerix.MultilabGlobal.Service.General.Tests
{
    public class CloudTests
    {
        [Fact]
        public void MeasurementPayloadIsBuiltAndFramedForTcp()
        {
            var measurement = new Measurement
            {
                HeatNumber = "H1",
                Timestamp = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc),
                DataSourceType = DataSourceType.Wired,
                ApplicationDisplayName = "CarbonApplication"
            };
            var channel = new DataEntities.Channel { ChannelNumber = 0 };
            channel.EvaluatedResults.Add(new EvaluatedResult { Name = "LT", DisplayName = "LT", Value = 1530.26, Unit = new Unit { Abbreviation = "°C" }, EndIndex = 12 });
            measurement.AddChannel(channel);
            // NumberOfDecimals comes out as "precision" in the JSON.
            measurement.CalulatedResults.Add(new CalculatedResult { Name = "C", DisplayName = "C", Value = 0.0451, NumberOfDecimals = 3, Unit = new Unit { Abbreviation = "%" } });
            var heat = new Heat { HeatNumber = "H1", EnvisionMeasurementGroupId = Guid.NewGuid() };

            var payload = new CloudMeasurementModelBuilder(measurement, new CarbonMapping(TemperatureModeEnum.Celsius))
                .GetMeasurementData(new CloudMeasurementModelBuilder.Metadata { Heat = heat, DeviceId = Guid.NewGuid(), CustomerName = "Steel" });
            var envelope = CloudMessageBuilder.BuildTcpCommand(new HeaderV2("NotSet") { PayloadType = "Measurement", Payload = payload });

            string json = envelope.SerializedJson;
            // Keys are written in lower case.
            Assert.Contains("\"payloadtype\":\"Measurement\"", json);
            Assert.Contains("\"heatnumber\":\"H1\"", json);
            Assert.Contains("\"outcome\":\"Success\"", json);
            // LT is sent as TL, timed at its end index (12 s after the start); C as a calculation.
            Assert.Contains("{\"timestamp\":\"2024-01-02T03:04:17Z\",\"name\":\"TL\",\"valuetype\":\"Float\",\"value\":1530.26,", json);
            Assert.Contains("\"name\":\"C\",\"valuetype\":\"Float\",\"value\":0.0451,\"unit\":{\"shortname\":\"%\"},\"precision\":3", json);

            // TCP frame: A5 01 00 00, big-endian length, gzip of the JSON.
            byte[] frame = envelope.Command;
            Assert.Equal(new byte[] { 0xA5, 0x01, 0x00, 0x00 }, frame.Take(4));
            // The length is big-endian in bytes 4 to 7; for example, 00 00 01 2C is 300.
            int length = (frame[4] << 24) | (frame[5] << 16) | (frame[6] << 8) | frame[7];
            // The length covers everything after the 8-byte header, so nothing may follow the gzip
            // body.
            Assert.Equal(frame.Length - 8, length);
            // The gzip body must decompress to exactly SerializedJson. It is read as UTF-8 because
            // "°C" is not ASCII.
            using (var gzip = new GZipStream(new MemoryStream(frame, 8, length), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                Assert.Equal(json, reader.ReadToEnd());
            }
        }
    }
}
