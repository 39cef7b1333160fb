/*
 * Immutable received frame: RSSI, the leading command byte, and the remaining bytes as data.
 */
namespace Cynerix.iM2.Wireless.Driver
{
    internal class Response
    {
        public int Rssi { get; private set; }

        public byte CommandCode { get; private set; }

        public byte[] Data { get; private set; }

        public Response(int rssi, byte commandCode, byte[] data)
        {
            this.Rssi = rssi;
            CommandCode = commandCode;
            Data = data;
        }
    }
}
