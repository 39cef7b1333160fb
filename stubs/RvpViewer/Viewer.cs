// Stands in for a remote viewer (a wireless scoreboard): it listens on 127.0.0.1, reads RVP frames
// with the protocol's own CommandFactory, answers Ping with PingReply and RequestInteractionLevel
// with ReplyInteractionLevel, and records every command it was shown.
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
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly CommandFactory _factory = new CommandFactory();
        private readonly List<IRvpDeserializableCommand> _shown = new List<IRvpDeserializableCommand>();
        private NetworkStream _stream;

        public Viewer()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "RVP viewer" }.Start();
        }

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
        public void SendRaw(byte[] data)
        {
            lock (_listener) _stream.Write(data, 0, data.Length);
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
            var buffer = new List<byte>();
            var chunk = new byte[512];
            int count;
            while ((count = SafeRead(stream, chunk)) > 0)
            {
                buffer.AddRange(chunk.Take(count));
                while (buffer.Count > 0 && _factory.TryCreate(buffer[0], buffer, this, out var command))
                {
                    lock (_shown) _shown.Add(command);
                    var reply = Answer(command);
                    if (reply != null && Answering)
                    {
                        SendRaw(reply.GetNetworkBytes());
                    }
                }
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

        public void Dispose() => _listener.Stop();
    }
}
