namespace Cynerix.Core.Protocols.Rvp.Commands.Elements
{
    /// <summary>
    /// A signed 16-bit value in two bytes, high byte first (network byte order; this build's choice).
    /// </summary>
    public static class RvInt16
    {
        public static byte[] Serialize(short value)
        {
            return new[] { (byte)(value >> 8), (byte)value };
        }

        public static short Deserialize(byte[] networkBytes, ref ushort offset)
        {
            var value = (short)((networkBytes[offset] << 8) | networkBytes[offset + 1]);
            offset += 2;
            return value;
        }
    }
}
