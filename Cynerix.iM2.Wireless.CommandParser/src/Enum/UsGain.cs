/*
 * Gain codes: code n names gain 2^n for n from 0 to 6, while 255 stands for AutoGain.
 */
namespace Cynerix.iM2.Wireless.CommandParser.Enum
{
    public enum UsGain : byte
    {
        Gain1 = 0,
        Gain2 = 1,
        Gain4 = 2,
        Gain8 = 3,
        Gain16 = 4,
        Gain32 = 5,
        Gain64 = 6,
        AutoGain = 255
    }
}
