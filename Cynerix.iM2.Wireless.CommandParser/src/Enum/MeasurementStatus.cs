/*
 * Byte codes 0 to 4 for measurement states, from Idle to Finished.
 */
namespace Cynerix.iM2.Wireless.CommandParser.Enum
{
    public enum MeasurementStatus : byte
    {
        Idle = 0x00,
        Ready = 0x01,
        Started = 0x02,
        Aborted = 0x03,
        Finished = 0x04,
    }
}
