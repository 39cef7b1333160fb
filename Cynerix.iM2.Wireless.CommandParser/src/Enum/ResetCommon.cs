/*
 * Byte codes for two reset kinds: bootloader reset is 0, cold reset is 1.
 */
namespace Cynerix.iM2.Wireless.CommandParser.Enum
{
    public enum ResetCommon : byte
    {
        ResetBootloader = 0,
        ColdReset = 1
    }
}
