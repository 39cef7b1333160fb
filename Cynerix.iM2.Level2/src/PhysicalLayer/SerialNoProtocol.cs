/*
 * Serial client built on ProtocolId.NoProtocol with a 4096-byte read buffer; it writes straight to
 * that protocol, and CloseAndCleanUp disposes the whole object, protocol included.
 */
using System.IO.Ports;
using Cynerix.iM2.Level2.PhysicalLayer.Protocols;

namespace Cynerix.iM2.Level2.PhysicalLayer
{
    /// <summary>
    /// Retransmits everything passed
    /// </summary>
    public sealed class SerialNoProtocol : SerialBase
    {
        public SerialNoProtocol(SerialPort serialPort)
            : base(ProtocolId.NoProtocol, serialPort, 4096)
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
