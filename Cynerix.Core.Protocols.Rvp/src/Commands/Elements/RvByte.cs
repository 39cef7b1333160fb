namespace Cynerix.Core.Protocols.Rvp.Commands.Elements
{
    /// <summary>
    /// One unsigned byte.
    /// </summary>
    public static class RvByte
    {
        /// <summary>
        /// Reads the byte at offset and moves offset past it.
        /// </summary>
        public static byte Deserialize(byte[] networkBytes, ref ushort offset)
        {
            return networkBytes[offset++];
        }
    }
}
