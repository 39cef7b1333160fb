// Stands in for the scoreboard link of the service (WirelessScoreboardPhysical, which carries RVP
// bytes over a wireless module): here the bytes go over a TCP connection to a viewer on loopback.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.Core.Protocols.Rvp;

namespace RvpViewer
{
    public sealed class TcpPhysical : IPhysicalRvp
    {
        private readonly IPEndPoint _endPoint;
        private readonly object _writeLock = new object();
        private TcpClient _client;
        private NetworkStream _stream;

        public TcpPhysical(IPEndPoint endPoint)
        {
            _endPoint = endPoint;
            Identifier = endPoint.ToString();
        }

        public string Identifier { get; }

        public bool IsStarted { get; private set; }

        public bool IsDisposed { get; private set; }

        public event Action<byte[]> DataReceived;

        public event Action ConnectionLost;

        public void Start()
        {
            _client = new TcpClient();
            _client.Connect(_endPoint);
            _stream = _client.GetStream();
            IsStarted = true;
            new Thread(Receive) { IsBackground = true, Name = "RVP link " + Identifier }.Start();
        }

        public void Stop()
        {
            IsStarted = false;
            _client?.Close();
        }

        /// <summary>Writes at once, one frame after the other, so frames never interleave.</summary>
        public Task WriteAsync(byte[] data)
        {
            lock (_writeLock)
            {
                _stream.Write(data, 0, data.Length);
            }

            return Task.FromResult(0);
        }

        private void Receive()
        {
            var chunk = new byte[512];
            try
            {
                int count;
                while ((count = _stream.Read(chunk, 0, chunk.Length)) > 0)
                {
                    var data = new byte[count];
                    Array.Copy(chunk, data, count);
                    DataReceived?.Invoke(data);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }

            ConnectionLost?.Invoke();
        }

        public void Dispose()
        {
            Stop();
            IsDisposed = true;
        }
    }
}
