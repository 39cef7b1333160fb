namespace Cynerix.Core.Protocols.Rvp.Commands.Elements
{
    /// <summary>
    /// One signed byte (two's complement).
    /// </summary>
    public static class RvSbyte
    {
        /// <summary>
        /// unchecked keeps the bit pattern, so -1 goes out as 0xFF.
        /// </summary>
        public static byte[] Serialize(sbyte value)
        {
            return new[] { unchecked((byte)value) };
        }

        /// <summary>
        /// 0xFF reads back as -1, mirroring Serialize.
        /// </summary>
        public static sbyte Deserialize(byte[] networkBytes, ref ushort offset)
        {
            return unchecked((sbyte)networkBytes[offset++]);
        }
    }
}
