// Stands in for a remote viewer (a wireless scoreboard): it listens on 127.0.0.1 (or takes its bytes
// from another link, as the display of the receiver box stand-in's scoreboard module), reads RVP
// frames with the protocol's own CommandFactory, answers Ping with PingReply and
// RequestInteractionLevel with ReplyInteractionLevel, and records every command it was shown.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Cynerix.Core.Protocols.Rvp;
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Protocols.Rvp.Commands.V2;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;

namespace RvpViewer
{
    public sealed class Viewer : IDisposable, IRvpLogger
    {
        private readonly TcpListener _listener;
        private readonly Action<byte[]> _send;
        private readonly CommandFactory _factory = new CommandFactory();
        private readonly List<IRvpDeserializableCommand> _shown = new List<IRvpDeserializableCommand>();
        private readonly List<byte> _buffer = new List<byte>();
        private NetworkStream _stream;

        public Viewer()
        {
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _send = data => { lock (_listener) _stream.Write(data, 0, data.Length); };
            _listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "RVP viewer" }.Start();
        }

        /// <summary>A viewer behind another link: it is handed the bytes with Read and answers through send.</summary>
        public Viewer(Action<byte[]> send)
        {
            _send = send;
        }

        /// <summary>Raised with each command as it is shown.</summary>
        public event Action<IRvpDeserializableCommand> Showing;

        public IPEndPoint EndPoint => (IPEndPoint)_listener.LocalEndpoint;

        /// <summary>While false, pings and interaction level requests go unanswered.</summary>
        public bool Answering { get; set; } = true;

        public InteractionLevel Level { get; set; } = InteractionLevel.Normal;

        /// <summary>Every command received so far, in order.</summary>
        public IRvpDeserializableCommand[] Shown
        {
            get { lock (_shown) return _shown.ToArray(); }
        }

        public T[] ShownOf<T>() => Shown.OfType<T>().ToArray();

        /// <summary>Sends bytes to the asset as they are.</summary>
        public void SendRaw(byte[] data) => _send(data);

        /// <summary>Bytes from the asset: each whole frame is recorded and answered.</summary>
        public void Read(byte[] data)
        {
            lock (_buffer)
            {
                _buffer.AddRange(data);
                while (_buffer.Count > 0 && _factory.TryCreate(_buffer[0], _buffer, this, out var command))
                {
                    lock (_shown) _shown.Add(command);
                    Showing?.Invoke(command);
                    var reply = Answer(command);
                    if (reply != null && Answering)
                    {
                        SendRaw(reply.GetNetworkBytes());
                    }
                }
            }
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (var client = _listener.AcceptTcpClient())
                    {
                        _stream = client.GetStream();
                        lock (_buffer) _buffer.Clear();
                        Read(_stream);
                    }
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Read(NetworkStream stream)
        {
            var chunk = new byte[512];
            int count;
            while ((count = SafeRead(stream, chunk)) > 0)
            {
                Read(chunk.Take(count).ToArray());
            }
        }

        private IRvpSerializableCommand Answer(IRvpDeserializableCommand command)
        {
            switch (command)
            {
                case PingCommand ping:
                    return new PingReplyCommand(ping.PlaceId);
                case RequestInteractionLevelCommand _:
                    return new ReplyInteractionLevelCommand(Level);
                default:
                    return null;
            }
        }

        private static int SafeRead(NetworkStream stream, byte[] chunk)
        {
            try
            {
                return stream.Read(chunk, 0, chunk.Length);
            }
            catch (System.IO.IOException)
            {
                return 0;
            }
        }

        void IRvpLogger.LogData(TraceEventType eventType, string message)
        {
        }

        public void Dispose() => _listener?.Stop();
    }
}
