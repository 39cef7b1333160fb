/*
 * Treats readings above 128 as negative (r - 256) and maps the signed value s to (s + 128) * 100 /
 * 256; e.g. 0 gives 50% and 200 gives 28.125%.
 */
namespace Cynerix.iM2.Wireless.Driver
{
    static class Rssi
    {
        public static double ConvertToPercentage(int rssi)
        {
            double rssiDblm;
            if (rssi > 128)
            {
                rssiDblm = (rssi - 256) / 2.0 - 82;
            }
            else
            {
                rssiDblm = rssi / 2.0 - 82;
            }

            return (((rssiDblm + 82) * 2 + 128) * 100) / 256.0;
        }
    }
}
