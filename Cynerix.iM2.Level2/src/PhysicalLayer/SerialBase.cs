/*
 * Base for serial-port clients that hand all framing to a ProtocolBase created by ProtocolFactory
 * for the given protocol ID, port and read buffer size. Writes go to the protocol, and data the
 * protocol reads is passed to ProcessData.
 */
using System.IO.Ports;
using Cynerix.iM2.Level2.PhysicalLayer.Protocols;

namespace Cynerix.iM2.Level2.PhysicalLayer
{
    public abstract class SerialBase : PhysicalBase
    {
        public SerialBase(ProtocolId protocolId, SerialPort serialPort, int readBufferSize = 4096)
            : base()
        {
            Protocol = ProtocolFactory.CreateProtocol(protocolId, serialPort, readBufferSize);
            Protocol.Read += Protocol_Read;
        }

        /// <summary>
        /// These properties read through Protocol, which is null after Dispose.
        /// </summary>
        public ProtocolId ProtocolId { get { return Protocol.ProtocolId; } }
        public int ReadBufferSize { get { return Protocol.ReadBufferSize; } }
        public SerialPort SerialPort { get { return Protocol.SerialPort; } }

        public ProtocolBase Protocol { get; private set; }

        protected override void OnWrite(byte[] data)
        {
            Protocol.Write(data);
        }

        protected override void Dispose(bool disposing)
        {
            // The protocol is disposed before the base class cleans up.
            if (Protocol != null)
            {
                Protocol.Dispose();
                Protocol = null;
            }
            base.Dispose(disposing);
        }

        private void Protocol_Read(byte[] data)
        {
            ProcessData(data, null);
        }

        public override string ToString()
        {
            try
            {
                // Falls back to base.ToString when Protocol or its port is not available, as after
                // Dispose.
                return string.Format("{0} [Port={1}]", GetType().Name, SerialPort.PortName);
            }
            catch
            {
                return base.ToString();
            }
        }
    }
}
