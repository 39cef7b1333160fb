using System.Text;
using Cynerix.Core.Protocols.Rvp.Utilities;

namespace Cynerix.Core.Protocols.Rvp.Commands.Elements
{
    /// <summary>
    /// A text as one length byte and then its bytes in Windows-1252 (the code page of the '‹' glyph
    /// callers send; this build's choice). Null and empty are both sent as length 0, which reads
    /// back as null.
    /// </summary>
    public static class RvString
    {
        internal static readonly Encoding TextEncoding = Encoding.GetEncoding(1252);

        public static byte[] Serialize(string value)
        {
            var text = TextEncoding.GetBytes(value ?? string.Empty);
            return checked((byte)text.Length).Combine(text);
        }

        public static string Deserialize(byte[] networkBytes, ref ushort offset)
        {
            var length = networkBytes[offset++];
            var value = length == 0 ? null : TextEncoding.GetString(networkBytes, offset, length);
            offset += length;
            return value;
        }
    }
}
