/*
 * Single-bit masks for bits 0 to 7; OR one in to set that bit.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum BitValueHigh
    {
        b0 = 0x1,
        b1 = 0x2,
        b2 = 0x4,
        b3 = 0x8,
        b4 = 0x10,
        b5 = 0x20,
        b6 = 0x40,
        b7 = 0x80,
    }
}
