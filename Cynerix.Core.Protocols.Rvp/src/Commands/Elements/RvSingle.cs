using System;

namespace Cynerix.Core.Protocols.Rvp.Commands.Elements
{
    /// <summary>
    /// An IEEE 754 single in four bytes, high byte first (network byte order; this build's choice).
    /// </summary>
    public static class RvSingle
    {
        public static byte[] Serialize(float value)
        {
            var bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return bytes;
        }

        public static float Deserialize(byte[] networkBytes, ref ushort offset)
        {
            var bytes = new byte[4];
            Array.Copy(networkBytes, offset, bytes, 0, 4);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            offset += 4;
            return BitConverter.ToSingle(bytes, 0);
        }
    }
}
