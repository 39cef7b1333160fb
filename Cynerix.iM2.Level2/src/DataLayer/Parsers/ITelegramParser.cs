/*
 * Contract that turns a Telegram and its Data into bytes, using a settable format provider.
 */
using Cynerix.iM2.Level2.Entities;
using System;

namespace Cynerix.iM2.Level2.DataLayer.Parsers
{
    public interface ITelegramParser
    {
        byte[] Parse(Telegram telegram, Data data);

        IFormatProvider FormatProvider { get; set; }
    }
}
