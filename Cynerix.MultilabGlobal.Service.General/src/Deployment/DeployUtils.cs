namespace Cynerix.MultilabGlobal.Service.General.Deployment
{
	using System;
    using System.Text;
    using System.Security.Cryptography;
    using System.IO.Ports;
    using Microsoft.Win32;

    using Cynerix.MultilabGlobal.Service.General.Utils;
	/// <remarks />
	public static class DeployUtils 
	{
        /// <remarks />
        public static string DeriveProductId(Guid productCode)
		{
            // "N" gives 32 hex digits without dashes; upper-casing makes the output independent of
            // the input's case.
            string code = productCode.ToString("N").ToUpperInvariant();
            StringBuilder builder = new StringBuilder();
            // The first three groups are reversed whole: "12345678" becomes "87654321", "ABCD"
            // becomes "DCBA".
            builder.Append(Reverse(code.Substring(0, 8)));
            builder.Append(Reverse(code.Substring(8, 4)));
            builder.Append(Reverse(code.Substring(12, 4)));
            // The last 16 characters have their adjacent pairs swapped, e.g. "1234" becomes
            // "2143".
            builder.Append(SwapConjugateCharacters(code.Substring(16)));
            return builder.ToString();
        }

        /// <remarks />
        private static string Reverse(string value)
        {
            if (value != null)
            {
                char[] array = value.ToCharArray();
                Array.Reverse(array);
                value = new string(array);
            }
            return value;
        }

        /// <remarks />
        private static string SwapConjugateCharacters(string value)
        {
            if (value != null)
            {
                char[] chArray = value.ToCharArray();
                // Assumes an even length; an odd length would index past the end. The 16
                // characters passed above are always even.
                for (int i = 0; i < chArray.Length; i += 2)
                {
                    char ch = chArray[i];
                    chArray[i] = chArray[i + 1];
                    chArray[i + 1] = ch;
                }
                value = new string(chArray);
            }
            return value;
        }
    }
}
