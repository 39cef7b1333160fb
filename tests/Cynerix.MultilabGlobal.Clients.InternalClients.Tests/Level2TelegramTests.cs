using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Telegrams;
using WirelessReceiver;
using Xunit;

/// <summary>
/// A measurement's result leaves as the configured ASCII telegram on the TCP and serial links.
/// </summary>
[Collection("Level2")]
public class Level2TelegramTests
{
    private readonly List<byte> _received = new List<byte>();

    private void Receive(byte[] chunk, int count)
    {
        lock (_received) _received.AddRange(chunk.Take(count));
    }

    private string Received
    {
        get { lock (_received) return Encoding.ASCII.GetString(_received.ToArray()); }
    }

    [Theory]
    [InlineData("TcpClient")]
    [InlineData("TcpServer")]
    [InlineData("Serial")]
    public void MeasurementResultLeavesAsTheConfiguredTelegram(string link)
    {
        var cleanup = new List<IDisposable>();
        try
        {
            MlgOperationArgumentOutputSettings settings;
            int port = FreePort();
            PseudoTerminal pty = null;
            if (link == "TcpClient")
            {
                // A Level2 server on loopback that the client mode connects to.
                var listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                cleanup.Add(new Disposer(listener.Stop));
                new Thread(() => Pump(listener.AcceptTcpClient())) { IsBackground = true }.Start();
                settings = new MlgOperationArgumentOutputSettingsTCP { Mode = MlgOperationArgumentOutputSettingsTCP.TCPMode.Client, IP = new IPEndPoint(IPAddress.Loopback, port) };
            }
            else if (link == "TcpServer")
            {
                settings = new MlgOperationArgumentOutputSettingsTCP { Mode = MlgOperationArgumentOutputSettingsTCP.TCPMode.Server, IP = new IPEndPoint(IPAddress.Any, port) };
            }
            else
            {
                pty = new PseudoTerminal();
                cleanup.Add(pty);
                pty.Received += chunk => Receive(chunk, chunk.Length);
                settings = new MlgOperationArgumentOutputSettingsSerial
                {
                    COMPort = pty.SlavePath, BaudRate = 9600, DataBit = 8, Parity = Parity.None, StopBits = StopBits.One, Handshake = Handshake.None,
                    Protocol = Protocol.STX_BCC_ETX
                };
            }
            settings.Place = Places.Place1;
            settings.AfterEvaluation = true;
            settings.Telegrams = Level2Fixture.DefaultTelegram;
            MlgClientManager.Instance.Execute(settings);

            if (link == "TcpServer")
            {
                // A Level2 client connecting to the service's server.
                var client = new TcpClient();
                cleanup.Add(client);
                Assert.True(Level2Fixture.WaitFor(() => { try { client.Connect(IPAddress.Loopback, port); return true; } catch (SocketException) { return false; } }));
                new Thread(() => Pump(client)) { IsBackground = true }.Start();
                Thread.Sleep(500);
            }
            else if (link == "TcpClient")
            {
                Thread.Sleep(1000);
            }

            Level2Fixture.Measure(Places.Place1, 1234.5);

            Assert.True(Level2Fixture.WaitFor(() => Received.Contains("\r\n")), "nothing received");
            string text = Received;
            if (link == "Serial")
            {
                // STX, telegram, BCC (XOR of the telegram bytes), ETX.
                byte[] frame = Encoding.ASCII.GetBytes(text);
                Assert.True(Level2Fixture.WaitFor(() => Received.EndsWith("\x03")));
                // The first frame: an after-evaluation link also sends when the calculations are done.
                frame = Encoding.ASCII.GetBytes(Received.Substring(0, Received.IndexOf('\x03') + 1));
                Assert.Equal(0x02, frame[0]);
                byte[] telegram = frame.Skip(1).Take(frame.Length - 3).ToArray();
                Assert.Equal(telegram.Aggregate((byte)0, (a, b) => (byte)(a ^ b)), frame[frame.Length - 2]);
                text = Encoding.ASCII.GetString(telegram);
            }
            Assert.StartsWith("Temp: 1234,5 Send time:", text);
            Assert.EndsWith("\r\n", text);
        }
        finally
        {
            MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2Stop());
            Thread.Sleep(300);
            cleanup.ForEach(c => c.Dispose());
        }
    }

    [Fact]
    public void AfterCalculationLinkSendsEachMeasurementOnceWithItsHeatNumberAndTime()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            new Thread(() => Pump(listener.AcceptTcpClient())) { IsBackground = true }.Start();
            var telegram = new Telegram();
            telegram.Add(new HeatNumberBlock(new Ascii { FixedLength = 8 }));
            telegram.Add(new TextBlock(";"));
            telegram.Add(new MeasurementTimeBlock("HH:mm:ss"));
            telegram.Add(new TextBlock(";"));
            telegram.Add(new EvaluatedBlock(1, new DoubleText { DecSep = ',', FixedLength = -1 }));
            telegram.AddRange(ControlCharBlock.NewLine);
            MlgClientManager.Instance.Execute(new MlgOperationArgumentOutputSettingsTCP
            {
                Mode = MlgOperationArgumentOutputSettingsTCP.TCPMode.Client, IP = (IPEndPoint)listener.LocalEndpoint, Place = Places.Place1, AfterCalculation = true,
                Telegrams = new Dictionary<Places, Dictionary<TelegramApplicationType, string>>
                    { { Places.Place1, new Dictionary<TelegramApplicationType, string> { { TelegramApplicationType.UnknownApplicationType, telegram.SerializeToString() } } } }
            });
            Thread.Sleep(1000);

            Level2Fixture.Measure(Places.Place1, 1234.5, new ApplicationInfo { HeatNumber = "H1" }, new System.DateTime(2024, 1, 31, 12, 30, 0));
            Level2Fixture.Measure(Places.Place1, 1500.2, new ApplicationInfo { HeatNumber = "H2" }, new System.DateTime(2024, 1, 31, 13, 0, 5));

            Assert.True(Level2Fixture.WaitFor(() => Received.Split('\n').Length > 2), Received);
            Thread.Sleep(500);
            Assert.Equal("H1      ;12:30:00;1234,5\r\nH2      ;13:00:05;1500,2\r\n", Received);
        }
        finally
        {
            MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2Stop());
            Thread.Sleep(300);
            listener.Stop();
        }
    }

    [Fact]
    public void TcpLinkClosesWhileItsServerTakesNoData()
    {
        // A Level2 server that accepts the link and reads nothing: once the socket buffers are full, the write blocks.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            var client = new Cynerix.MultilabGlobal.Clients.Classes.IO.IpClient((IPEndPoint)listener.LocalEndpoint);
            client.Open();
            TcpClient server = listener.AcceptTcpClient();
            var send = Task.Run(() => client.Send(new byte[64 << 20]));
            Thread.Sleep(1000);

            // Stopping the link (as a Level2 stop does) is not held up for ever by the blocked write, which fails.
            Assert.True(Task.Run(() => client.Dispose()).Wait(15000), "close waits on the blocked send");
            Assert.False(send.Result);
            server.Close();
        }
        finally
        {
            listener.Stop();
        }
    }

    private void Pump(TcpClient client)
    {
        var buffer = new byte[1024];
        try
        {
            var stream = client.GetStream();
            int n;
            while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                Receive(buffer, n);
        }
        catch (Exception)
        {
            // closed by the test
        }
    }

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private sealed class Disposer : IDisposable
    {
        private readonly Action _action;
        public Disposer(Action action) { _action = action; }
        public void Dispose() { _action(); }
    }
}
