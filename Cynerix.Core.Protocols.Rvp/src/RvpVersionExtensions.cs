/*
 * Converts between RVP version strings and the RvpVersion enum, in both directions. The two
 * switches must stay in step, and any string or value not listed throws NotSupportedException with
 * no fallback.
 */
namespace Cynerix.Core.Protocols.Rvp
{
    public static class RvpVersionExtensions
    {
        public static RvpVersion Parse(this string rawVersion)
        {
            // Matching is an exact string comparison, so "0.1.0" or a value with surrounding
            // whitespace throws.
            switch (rawVersion)
            {
                case "00.01.00":
                    return RvpVersion.Version1;
                case "00.02.01":
                    return RvpVersion.Version2;

                default:
                    throw new System.NotSupportedException($"RVP version '{rawVersion}' cannot be converted.");
            }
        }

        public static string Parse(this RvpVersion version)
        {
            switch (version)
            {
                case RvpVersion.Version1:
                    return "00.01.00";

                case RvpVersion.Version2:
                    return "00.02.01";

                default:
                    throw new System.NotSupportedException($"RVP version '{version}' is currently not supported.");
            }
        }
    }
}
