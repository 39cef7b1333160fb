namespace Cynerix.Core.Protocols.Rvp.Commands.Elements
{
    /// <summary>
    /// One character as one byte, in the text encoding of <see cref="RvString"/>.
    /// </summary>
    public static class RvChar
    {
        public static byte[] Serialize(char value)
        {
            return RvString.TextEncoding.GetBytes(new[] { value });
        }

        public static char Deserialize(byte[] networkBytes, ref ushort offset)
        {
            return RvString.TextEncoding.GetChars(networkBytes, offset++, 1)[0];
        }
    }
}
