/*
 * Object command codes stored as 16-bit values, numbered 1 to 8, with no zero member.
 */
namespace Cynerix.iM2.Hardware.Anybus.Message
{
    internal enum ObjectCommandCode : ushort
    {
        GetAttribute = 0x01,
        SetAttribute = 0x02,
        Create = 0x03,
        Delete = 0x04,
        Reset = 0x05,
        GetEnumString = 0x06,
        GetIndexedAttribute = 0x07,
        SetIndexedAttribute = 0x08
    }
}
