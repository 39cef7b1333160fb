/*
 * Contract for building a telegram's raw bytes from one place's collected data.
 */
using Cynerix.MultilabGlobal.Telegrams.Data;

namespace Cynerix.MultilabGlobal.Telegrams
{
    public interface ITelegram
    {
        byte[] GetBytes(TelegramDataPlace data);
    }
}
