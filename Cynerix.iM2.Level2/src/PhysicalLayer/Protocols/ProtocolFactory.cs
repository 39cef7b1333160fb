using System;
using System.IO.Ports;

namespace Cynerix.iM2.Level2.PhysicalLayer.Protocols
{
    /// <summary>
    /// Creates the protocol for an id over a serial port.
    /// </summary>
    public static class ProtocolFactory
    {
        public static ProtocolBase CreateProtocol(ProtocolId protocolId, SerialPort serialPort, int readBufferSize)
        {
            switch (protocolId)
            {
                case ProtocolId.NoProtocol:
                    return new NoProtocol(serialPort, readBufferSize);
                case ProtocolId.StxEtx:
                case ProtocolId.StxBccEtx:
                case ProtocolId.StxEtxBcc:
                    return new StxEtxProtocol(protocolId, serialPort, readBufferSize);
                case ProtocolId.FiberCartridge:
                    return new FiberCartridgeProtocol(serialPort);
                default:
                    throw new ArgumentOutOfRangeException("protocolId");
            }
        }
    }
}
