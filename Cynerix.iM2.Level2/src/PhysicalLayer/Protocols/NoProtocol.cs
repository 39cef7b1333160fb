using System.IO.Ports;

namespace Cynerix.iM2.Level2.PhysicalLayer.Protocols
{
    /// <summary>
    /// Sends the bytes as they are and passes received bytes on as they arrive.
    /// </summary>
    public class NoProtocol : ProtocolBase
    {
        public NoProtocol(SerialPort serialPort, int readBufferSize)
            : base(ProtocolId.NoProtocol, serialPort, readBufferSize)
        {
        }

        public override void Write(byte[] data)
        {
            EnsureOpen();
            SerialPort.Write(data, 0, data.Length);
        }
    }
}
