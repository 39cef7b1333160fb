/*
 * Enumerates seventeen thermo types, each an IPTS90, IPTS68 or IPTS48 prefix plus a letter,
 * numbered from 0 in declaration order.
 */
namespace Cynerix.iM2.Utils.TempConversion
{
    public enum ThermoType
    {
        IPTS90B,
        IPTS90E,
        IPTS90J,
        IPTS90K,
        IPTS90N,
        IPTS90R,
        IPTS90S,
        IPTS90T,
        IPTS68B,
        IPTS68K,
        IPTS68R,
        IPTS68S,
        IPTS68D,
        IPTS48B,
        IPTS48K,
        IPTS48R,
        IPTS48S
    }
}
