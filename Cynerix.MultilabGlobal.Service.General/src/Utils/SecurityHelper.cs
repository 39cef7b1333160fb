using System;
using System.Security.Cryptography;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// Salted PIN hashes: PBKDF2 (SHA-1, 10000 rounds) over a random 16-byte salt, kept as
    /// "salt:hash" in Base64.
    /// </summary>
    public static class SecurityHelper
    {
        private const int SaltSize = 16;
        private const int HashSize = 20;
        private const int Iterations = 10000;

        public static string Hash(string text)
        {
            byte[] salt = new byte[SaltSize];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            // The Base64 alphabet has no colon, so VerifyHash can split on it; a 16-byte salt
            // gives 24 characters and a 20-byte hash gives 28.
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Derive(text, salt));
        }

        /// <summary>
        /// True when the text is the one the hash was made from.
        /// </summary>
        public static bool VerifyHash(string text, string hash)
        {
            // A null hash becomes empty and splits into one part, so it is rejected with the
            // wrong-count check.
            string[] parts = (hash ?? string.Empty).Split(':');
            if (text == null || parts.Length != 2)
                return false;

            byte[] salt;
            byte[] expected;
            try
            {
                salt = Convert.FromBase64String(parts[0]);
                expected = Convert.FromBase64String(parts[1]);
            }
            catch (FormatException)
            {
                return false;
            }

            byte[] actual = Derive(text, salt);
            // Starts from the length difference so hashes of unequal length never match. Every
            // byte is compared without stopping at the first mismatch.
            int difference = actual.Length ^ expected.Length;
            for (int i = 0; i < Math.Min(actual.Length, expected.Length); i++)
                difference |= actual[i] ^ expected[i];
            return difference == 0;
        }

        private static byte[] Derive(string text, byte[] salt)
        {
            // Null text derives as the empty string here, but VerifyHash rejects null text before
            // it gets this far.
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(text ?? string.Empty, salt, Iterations))
            {
                return pbkdf2.GetBytes(HashSize);
            }
        }
    }
}
