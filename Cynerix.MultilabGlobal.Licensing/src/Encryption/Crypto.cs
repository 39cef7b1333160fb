/*
 * Encrypts and decrypts whole license payloads with DES, and both directions use the key and IV
 * from GetCryptoServiceProvider. EncryptStream builds the ciphertext in memory before copying it
 * out. Both methods rewind their output stream so callers can read it from the start, which means
 * that stream must be seekable.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Cynerix.MultilabGlobal.Licensing.Encryption
{
    internal static class Crypto
    {
        internal static void EncryptStream(MemoryStream streamIn, Stream encryptedStream)
        {
            using (DESCryptoServiceProvider cryptoServiceProvider = GetCryptoServiceProvider())
            using (MemoryStream memoryStreamOut = new MemoryStream())
            using (CryptoStream cryptoStreamOut = new CryptoStream(memoryStreamOut, cryptoServiceProvider.CreateEncryptor(), CryptoStreamMode.Write))
            {
                // ToArray copies the whole buffer regardless of Position, so all of streamIn is
                // encrypted.
                cryptoStreamOut.Write(streamIn.ToArray(), 0, streamIn.ToArray().Count());
                // Emits the final padded block before the copy below; without it the last bytes
                // would be missing from memoryStreamOut.
                cryptoStreamOut.FlushFinalBlock();

                memoryStreamOut.Seek(0, SeekOrigin.Begin);
                memoryStreamOut.CopyTo(encryptedStream);
                encryptedStream.Seek(0, SeekOrigin.Begin);
            }
        }

        internal static void DecryptStream(Stream stream, Stream decryptedStream)
        {
            using (DESCryptoServiceProvider cryptoServiceProvider = GetCryptoServiceProvider())
            using (CryptoStream cryptoStreamOut = new CryptoStream(stream, cryptoServiceProvider.CreateDecryptor(), CryptoStreamMode.Read))
            {
                cryptoStreamOut.CopyTo(decryptedStream);
                decryptedStream.Seek(0, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Encryption and decryption must share this key and IV. Changing them makes existing
        /// license files fail to decrypt, which Read reports as null. DES needs eight-byte values.
        /// </summary>
        private static DESCryptoServiceProvider GetCryptoServiceProvider()
        {
            return new DESCryptoServiceProvider
            {
                Key = Encoding.ASCII.GetBytes("CHANGEME"),
                IV = Encoding.ASCII.GetBytes("CHANGEME"),
            };
        }
    }
}
