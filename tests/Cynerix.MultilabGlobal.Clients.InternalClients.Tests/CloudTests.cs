using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Cynerix.IoT.CloudMessages;
using Cynerix.IoT.CloudMessages.Generation;
using Cynerix.IoT.CloudMessages.NewtonsoftSerialization;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.InternalClients.Cloud;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Microsoft.Win32;
using Newtonsoft.Json;
using Xunit;

/// <summary>
/// A saved measurement goes to the cloud gateway on loopback, as a UDP datagram or a TCP frame, and reads back.
/// </summary>
[Collection("Level2")]
public class CloudTests
{
    [Theory]
    [InlineData(CloudCommunicationProtocol.Udp)]
    [InlineData(CloudCommunicationProtocol.Tcp)]
    public void SavedMeasurementReachesTheGateway(CloudCommunicationProtocol protocol)
    {
        // Port 0 lets the OS pick a free port; the actual port is read back just below.
        var udp = protocol == CloudCommunicationProtocol.Udp ? new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)) : null;
        var tcp = protocol == CloudCommunicationProtocol.Tcp ? new TcpListener(IPAddress.Loopback, 0) : null;
        // The listener must be started before LocalEndpoint has its port and before the client
        // connects.
        tcp?.Start();
        int port = udp != null ? ((IPEndPoint)udp.Client.LocalEndPoint).Port : ((IPEndPoint)tcp.LocalEndpoint).Port;
        // The cloud ids of the device and the place's station (Mono's registry takes only strings, so they are written
        // here as the installer would).
        using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\HEN\Sensorlab"))
        {
            // Ids are only written if missing, so ids from an earlier run or an installer are
            // kept.
            if (key.GetValue("EnvisionDeviceId") == null) key.SetValue("EnvisionDeviceId", Guid.NewGuid().ToString());
            if (key.GetValue("EnvisionStationId_0") == null) key.SetValue("EnvisionStationId_0", Guid.NewGuid().ToString());
        }
        // Settings are saved before the client is told they changed, so it picks up this port and
        // protocol.
        new CloudCommunicationSettings { IsEnabled = true, GatewayAddress = "127.0.0.1", GatewayPort = port, DeviceName = "Oven 3", Protocol = protocol }.SaveSettings();

        var measurement = new Measurement
        {
            Timestamp = DateTime.Now, HeatNumber = "H4711", ProbeType = Cynerix.MultilabGlobal.Service.General.Probe.ProbeType.Celox,
            UsedParamSetId = 1, UsedPlaceConfigSetId = 1, ApplicationDisplayName = "Celox", MeasurementPlace = Places.Place1,
            TempMode = TemperatureMode.GetById(1), CjcTemp = 25.5m
        };
        // The measurement is stored first, because the operation below only carries its id.
        measurement.SaveMeasurement();

        var cloud = new MlgClientCloudCommunication();
        MlgClientManager.Instance.RegisterClient(cloud, cloud.UniqueClientGuid, cloud.ClientInterests);
        try
        {
            // The settings change must be executed before the measurement event, or the client
            // would send with stale settings.
            MlgClientManager.Instance.Execute(new MlgOperationArgumentCloudSettingsChanged());
            MlgClientManager.Instance.Execute(new MlgOperationArgumentMeasurementSaved { MeasurementData = new MeasurementInfoView { MeasurementId = measurement.MeasurementId } });

            byte[] gzip;
            if (udp != null)
            {
                Task<UdpReceiveResult> datagram = udp.ReceiveAsync();
                // A bounded wait, so a message that never arrives fails the test instead of
                // hanging it.
                Assert.True(datagram.Wait(10000), "no datagram");
                gzip = datagram.Result.Buffer;
            }
            else
            {
                Task<TcpClient> accepted = tcp.AcceptTcpClientAsync();
                Assert.True(accepted.Wait(10000), "no connection");
                var reader = new BinaryReader(accepted.Result.GetStream());
                // Frame: A5 01 00 00, then the length of the gzip block, big-endian.
                Assert.Equal(new byte[] { 0xA5, 1, 0, 0 }, reader.ReadBytes(4));
                byte[] length = reader.ReadBytes(4);
                // The big-endian length gives the gzip block size that follows the 8-byte frame.
                gzip = reader.ReadBytes((length[0] << 24) | (length[1] << 16) | (length[2] << 8) | length[3]);
                accepted.Result.Close();
            }
            // Over UDP the datagram is the gzip block itself, so both paths end here the same way.
            var header = JsonConvert.DeserializeObject<HeaderV2>(Encoding.UTF8.GetString(CompressionHelper.Decompress(gzip)), SerializerOptions.Options);
            Assert.Equal(new object[] { "Measurement", "Oven 3" }, new object[] { header.PayloadType, header.DeviceName });
            // Payload reads back as an untyped object, so it is serialised again to search for the
            // heat number.
            Assert.Contains("H4711", JsonConvert.SerializeObject(header.Payload));
        }
        finally
        {
            // The client is unregistered before it is disposed, so no further operations reach it.
            MlgClientManager.Instance.UnregisterClient(cloud.UniqueClientGuid);
            cloud.Dispose();
            udp?.Close();
            tcp?.Stop();
        }
    }
}
