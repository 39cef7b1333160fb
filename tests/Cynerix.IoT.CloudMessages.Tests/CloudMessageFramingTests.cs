using System;
using System.Linq;
using System.Text;
using Cynerix.IoT.CloudMessages;
using Cynerix.IoT.CloudMessages.Generation;
using Cynerix.IoT.CloudMessages.MeasurementData;
using Cynerix.IoT.CloudMessages.NewtonsoftSerialization;
using Cynerix.IoT.CloudMessages.SystemHealth;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

public class CloudMessageFramingTests
{
    /// <summary>
    /// The device id is fixed so that the header read back can be compared with it directly.
    /// </summary>
    private static readonly Guid Device = new Guid("11111111-2222-3333-4444-555555555555");

    // As the cloud client sends it: a HeaderV2 around the payload.
    private static HeaderV2 Message(object payload, string payloadType) =>
        new HeaderV2("NotSet") { DeviceType = "IM2 SensorLab", HeaderVersion = 2, DeviceId = Device, DeviceName = "Ofen Süd", PayloadType = payloadType, Payload = payload };

    // Undoes each transport's frame and the gzip, giving the JSON text the receiver reads.
    private static string Unframe(string transport, byte[] command)
    {
        byte[] gzip;
        switch (transport)
        {
            case "tcp":
                Assert.Equal(new byte[] { 0xA5, 1, 0, 0 }, command.Take(4));
                // The length is big-endian in bytes 4..7. For example, 00 00 01 2C means 300 bytes
                // of gzip follow.
                int length = (command[4] << 24) | (command[5] << 16) | (command[6] << 8) | command[7];
                // The length counts only the gzip block, not the 8 frame bytes in front of it.
                Assert.Equal(command.Length - 8, length);
                gzip = command.Skip(8).ToArray();
                break;
            case "serial":
                var text = Encoding.ASCII.GetString(command);
                Assert.Equal('~', text[0]);
                Assert.Equal('^', text[text.Length - 1]);
                // The base64 text sits between the '~' and '^' markers, so it is 2 characters
                // shorter than the frame.
                gzip = Convert.FromBase64String(text.Substring(1, text.Length - 2));
                break;
            default:
                // A UDP datagram is the gzip block itself, with no frame around it.
                gzip = command;
                break;
        }
        Assert.Equal(new byte[] { 0x1F, 0x8B }, gzip.Take(2)); // gzip magic
        return Encoding.UTF8.GetString(CompressionHelper.Decompress(gzip));
    }

    [Theory]
    [InlineData("udp")]
    [InlineData("tcp")]
    [InlineData("serial")]
    public void SystemHealthMessageIsFramedAndReadBack(string transport)
    {
        var at = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        var payload = new PayloadDeviceSystemHealth { Devices = new[] { new DeviceData { Id = Device, DateTime = at, StatusCode = SystemHealthStatusOptions.StatusCodeAllGood } } };
        var message = Message(payload, "SystemHealth");

        MessageEnvelope envelope = transport == "tcp" ? CloudMessageBuilder.BuildTcpCommand(message)
            : transport == "serial" ? CloudMessageBuilder.BuildSerialCommand(message)
            : (MessageEnvelope)CloudMessageBuilder.BuildUdpCommand(message);
        var json = Unframe(transport, envelope.Command);

        var header = JsonConvert.DeserializeObject<HeaderV2>(json, SerializerOptions.Options);
        // Id and CreatedOn are compared with the message that was sent, so they must survive the
        // round trip unchanged.
        Assert.Equal((message.Id, message.CreatedOn, Device, "Ofen Süd", "SystemHealth"),
            (header.Id, header.CreatedOn, header.DeviceId, header.DeviceName, header.PayloadType));
        // Payload is typed as object, so it reads back as a JObject. It has to be converted with
        // the same serializer options to get enum names and lower-case members right.
        var device = ((JObject)header.Payload).ToObject<PayloadDeviceSystemHealth>(JsonSerializer.Create(SerializerOptions.Options)).Devices.Single();
        // This comparison relies on DeviceData comparing by value. The status constant that was
        // sent must read back as this literal text.
        Assert.Equal(new DeviceData { Id = Device, DateTime = at, StatusCode = "All good!" }, device);
    }

    [Fact]
    public void JsonHasLowerCaseNamesEnumNamesAndNoNulls()
    {
        var payload = new PayloadMeasurement
        {
            HeatNumber = "H1",
            MeasurementGroups = new[] { new MeasurementGroup { Measurements = new[] { new Measurement { Outcome = OutcomeType.Failed } } } }
        };

        var json = CloudMessageBuilder.BuildUdpCommand(Message(payload, PayloadMeasurement.PayloadTypeMeasurement)).SerializedJson;

        Assert.Contains("\"payloadtype\":\"Measurement\"", json);
        Assert.Contains("\"heatnumber\":\"H1\"", json);
        Assert.Contains("\"outcome\":\"Failed\"", json);
        // An unset Guid is not null, so it is still written even though null members are dropped.
        Assert.Contains("\"customerid\":\"00000000-0000-0000-0000-000000000000\"", json);
        // Any member left null must be omitted entirely, not written as null.
        Assert.DoesNotContain("null", json);
        Assert.DoesNotContain("customername", json);
    }
}
