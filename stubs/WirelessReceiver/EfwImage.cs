// Stands in for the vendor's firmware image tool: writes an .efw file (72-byte blocks: command u16,
// length u16 = 64, address u32, 64 bytes) - a checksum block (start, end, complemented sum), the code
// blocks at consecutive addresses, and a closing block repeating the complemented sum.
using System;
using System.IO;

namespace WirelessReceiver
{
    public static class EfwImage
    {
        /// <summary>Writes the code (padded with 0xFF to whole 64-byte blocks) loaded at start.</summary>
        public static byte[] Write(string path, uint start, byte[] code)
        {
            var image = new byte[(code.Length + 63) / 64 * 64];
            for (int i = 0; i < image.Length; i++)
                image[i] = i < code.Length ? code[i] : (byte)0xFF;
            uint sum = 0;
            foreach (byte b in image)
                sum += b;
            uint end = start + (uint)image.Length;
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                Block(writer, 4, start, BitConverter.GetBytes(end), BitConverter.GetBytes(~sum));
                for (int offset = 0; offset < image.Length; offset += 64)
                {
                    var payload = new byte[64];
                    Array.Copy(image, offset, payload, 0, 64);
                    Block(writer, 2, start + (uint)offset, payload);
                }
                Block(writer, 5, end, BitConverter.GetBytes(~sum));
            }
            return image;
        }

        private static void Block(BinaryWriter writer, ushort command, uint address, params byte[][] parts)
        {
            var payload = new byte[64];
            int at = 0;
            foreach (var part in parts)
            {
                part.CopyTo(payload, at);
                at += part.Length;
            }
            writer.Write(command);
            writer.Write((ushort)64);
            writer.Write(address);
            writer.Write(payload);
        }
    }
}
