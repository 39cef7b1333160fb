/*
 * Turns a telegram into bytes: a ValueTelegram gives the ASCII bytes of its Value text, and any
 * other telegram gives an empty array. The data argument plays no part.
 */
using Cynerix.iM2.Level2.Entities;

namespace Cynerix.iM2.Level2.DataLayer.Parsers
{
    #region usings
    using System.Text;
    using System.Threading;
    #endregion

    public class BasicValueTelegramParser : ITelegramParser
    {
        #region Constructor

        public BasicValueTelegramParser() 
        {
            this.FormatProvider = Thread.CurrentThread.CurrentCulture;
        }

        #endregion

        #region ITelegramParser

        public byte[] Parse(Telegram telegram, Data data)
        {
            if (telegram is ValueTelegram)
            {
                return Encoding.ASCII.GetBytes(
                    ((ValueTelegram)telegram).Value);
            }
            // Non-value telegrams yield zero bytes rather than null, unlike
            // FormattedValueTelegramParser.Parse.
            return new byte[0];
        }

        public System.IFormatProvider FormatProvider{get; set;}

        #endregion
    }
}
