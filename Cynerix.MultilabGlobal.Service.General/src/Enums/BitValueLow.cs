/*
 * Inverted masks for bits 0 to 7; AND one in to clear that bit, e.g. 0xFE clears bit 0.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum BitValueLow
    {
        b0 = 0xFE,
        b1 = 0xFD,
        b2 = 0xFB,
        b3 = 0xF7,
        b4 = 0xEF,
        b5 = 0xDF,
        b6 = 0xBF,
        b7 = 0x7F,
    }
}
