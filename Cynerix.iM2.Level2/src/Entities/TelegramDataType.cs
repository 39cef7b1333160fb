/*
 * Marks telegram data as either a sample or a result.
 */
namespace Cynerix.iM2.Level2.Entities
{
    public enum TelegramDataType
    {
        Sample,
        Result
    }
}
