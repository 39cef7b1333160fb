/*
 * Byte codes for nonvolatile (0x00) or volatile (0x02) memory; 0x01 has no name.
 */
namespace Cynerix.iM2.Wireless.CommandParser.Enum
{
    public enum PanCoordinator : byte
    {
        NonVolatileMemory = 0x00,
        VolatileMemory = 0x02
    }
}
