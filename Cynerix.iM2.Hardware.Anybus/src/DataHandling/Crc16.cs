namespace Cynerix.iM2.Hardware.Anybus.DataHandling
{
    /// <summary>
    /// CRC-16 of the serial telegrams (CRC-16/MODBUS: initial value 0xFFFF, reflected polynomial
    /// 0xA001). The callers put the high byte first on the wire.
    /// </summary>
    public class Crc16 : ICrc16
    {
        public ushort Calculate(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }
    }
}
