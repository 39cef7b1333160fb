/*
 * Parser for register telegrams, which give no bytes on demand: Parse throws NotSupportedException
 * for every input, and FormatProvider always reads null and throws when set.
 */
namespace Cynerix.iM2.Level2.DataLayer.Parsers
{
    #region Using
    using System;

    using Cynerix.iM2.Level2.Entities;
    #endregion

    public class RegisterTelegramParser: ITelegramParser
    {
        public byte[] Parse(Telegram telegram, Data data)
        {
            #region Preconditions
            throw new NotSupportedException("Register based telegrams do not support getting the bytes for a given place. Please register for changes instead.");
            #endregion
        }

        public IFormatProvider FormatProvider
        {
            get
            {
                return null;
            }
            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
