/*
 * TCP client that opens a new connection for each write, sends the bytes, logs them as hex and
 * closes the connection again.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Cynerix.iM2.Level2.PhysicalLayer
{
    public sealed class TcpIpClient : TcpIpBase
    {
        public TcpIpClient(IPEndPoint ipEndPoint)
            : base(ipEndPoint)
        {
        }

        protected override void OnWrite(byte[] data)
        {
            TcpClient tcpClient = new TcpClient();

            try
            {
                // If connecting fails, the client is closed and the original exception is
                // rethrown, so nothing is sent.
                tcpClient.Connect(EndPoint);
            }
            catch
            {
                tcpClient.Close();
                throw;
            }

            // Example: the bytes 0x01 and 0xAB give "01-AB" from BitConverter, which becomes "0x
            // 01 AB".
            string hexData = "0x " + BitConverter.ToString(data).Replace('-', ' ');

            RaiseLevel2Log(string.Format("{0}: sending data: {1}", this.GetType().Name, hexData));

            tcpClient.GetStream().Write(data, 0, data.Length);

            RaiseLevel2Log(string.Format("{0}: data sent: {1}", this.GetType().Name, hexData));

            // Not reached when Write throws, so that client is left to the garbage collector.
            this.CloseConnection(tcpClient);
        }

        public override void CloseAndCleanUp()
        {
            Dispose();
        }
    }
}
