/*
 * Wraps GZip compression of byte arrays. Compress produces a complete gzip stream in memory and
 * Decompress reverses it, so an array passed through both comes back unchanged.
 */
using System.IO;
using System.IO.Compression;

namespace Cynerix.IoT.CloudMessages.Generation
{
    public static class CompressionHelper
    {
        public static byte[] Compress(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var gz = new GZipStream(output, CompressionMode.Compress))
                {
                    gz.Write(data, 0, data.Length);
                    // Closing writes the gzip footer into output before ToArray runs; read any
                    // earlier, the returned bytes would be cut short.
                    gz.Close();
                    return output.ToArray();
                }
            }
        }


        public static byte[] Decompress(byte[] data)
        {
            using (var input = new MemoryStream(data))
            using (var gz = new GZipStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())

            {
                gz.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
