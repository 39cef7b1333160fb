/*
 * Command error codes stored as single bytes. The values run from 0x02 to 0x10 without gaps, and
 * 0xff marks an object-specific error. There is no member for 0x00 or 0x01, so casting those bytes
 * gives an unnamed value.
 */
namespace Cynerix.iM2.Hardware.Anybus.Message
{
    internal enum CommandErrorCode : byte
    {
        InvalidMessageFormat = 0x02,
        UnsupportedObject = 0x03,
        UnsupportedInstance = 0x04,
        UnsupportedCommand = 0x05,
        InvalidCmdExt0 = 0x06,
        InvalidCmdExt1 = 0x07,
        AttributeNotSetAble = 0x08,
        AttributeNotGetAble = 0x09,
        TooMuchData = 0x0a,
        NotEnoughData = 0x0b,
        OutOfRange = 0x0c,
        InvalidState = 0x0d,
        OutOfResources = 0x0e,
        SegmentationFailure = 0x0f,
        SegmentationBufferOverflow = 0x10,
        ObjectSpecificError = 0xff
    }
}
