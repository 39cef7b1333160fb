/*
 * Serial client built on ProtocolId.StxEtx with a 4 * 1024 = 4096-byte read buffer; writes go
 * straight to that protocol, and CloseAndCleanUp disposes the whole object.
 */
using System.IO.Ports;
using Cynerix.iM2.Level2.PhysicalLayer.Protocols;

namespace Cynerix.iM2.Level2.PhysicalLayer
{
    /// <summary>
    /// Retransmits everything passed
    /// </summary>
    public sealed class SerialStxEtx : SerialBase
    {
        public SerialStxEtx(SerialPort serialPort)
            : base(ProtocolId.StxEtx, serialPort, 4 * 1024)
        {
        }

        public override void CloseAndCleanUp()
        {
            this.Dispose();
        }

        protected override void OnWrite(byte[] data)
        {
            Protocol.Write(data);
        }
    }
}
