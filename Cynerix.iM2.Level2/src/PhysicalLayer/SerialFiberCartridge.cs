/*
 * Serial client for the FiberCartridge protocol that fixes the port settings and offers a direct
 * read through that protocol.
 */
using System.IO.Ports;
using Cynerix.iM2.Level2.PhysicalLayer.Protocols;
using Cynerix.iM2.Instrument.Common;

namespace Cynerix.iM2.Level2.PhysicalLayer
{
    public class SerialFiberCartridge : SerialBase
    {
        public SerialFiberCartridge(SerialPort serialPort)
            : base(ProtocolId.FiberCartridge, serialPort, 4096)
        {
            // These settings are applied after the base constructor, to the port object held by
            // Protocol: 38400 baud, 8 data bits, one stop bit, no parity or handshake, and 1000 ms
            // timeouts.
            SerialPort.BaudRate = 38400;
            SerialPort.DataBits = 8;
            SerialPort.StopBits = StopBits.One;
            SerialPort.Parity = Parity.None;
            SerialPort.Handshake = Handshake.None;
            SerialPort.ReadTimeout = 1000;
            SerialPort.WriteTimeout = 1000;
        }

        public override void CloseAndCleanUp()
        {
            this.Dispose();
        }

        protected override void OnWrite(byte[] data)
        {
            Protocol.Write(data);
        }

        public byte[] ReadData(uint numOfBytesToRead)
        {
            // The cast throws InvalidCastException if the factory did not return a
            // FiberCartridgeProtocol.
            return ((FiberCartridgeProtocol)Protocol).ReadData(numOfBytesToRead);
        }
    }
}
