/*
 * Telegram input and output kinds, both starting at 0; NotSupported is int.MaxValue, far from the
 * implicit 0 to 2.
 */
namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public enum TelegramInputType
    {
        None = 0,
        AsciiTelegram = 1,
        Register = 2,
        RegisterQuikTap = 3
    }

    public enum TelegramOutputType
    {
        Telegrams = 0,
        Register,
        RegisterQuikTap,
        NotSupported = int.MaxValue
    }
}
