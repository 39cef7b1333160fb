/*
 * Gain factors, each member's value equal to its factor, 1 to 128.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum Gain
    {
        GAIN_1 = 1,
        GAIN_8 = 8,
        GAIN_16 = 16,
        GAIN_32 = 32,
        GAIN_64 = 64,
        GAIN_128 = 128
    }
}
