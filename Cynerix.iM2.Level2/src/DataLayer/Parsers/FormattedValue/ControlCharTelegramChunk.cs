/*
 * Turns a telegram fragment starting with "CC:" into a single byte. The text is kept as given and
 * parsed with ControlCharacter.TryParse only when GetBytes is called.
 */
using System;
using Cynerix.iM2.Level2.Utils;

namespace Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue
{
    internal class ControlCharTelegramChunk : ITelegramChunk
    {
        private readonly string _text;

        public ControlCharTelegramChunk(string text)
        {
            _text = text;
        }

        public static bool CanHandle(string text)
        {
            return text.StartsWith("CC:");
        }

        public byte[] GetBytes()
        {
            // A bad value is not caught at construction. It raises ArgumentException when the
            // bytes are requested.
            if (!ControlCharacter.TryParse(_text, out var value))
            {
                throw new ArgumentException("Invalid content specified");
            }
            return new byte[] { (byte) value };
        }
    }
}
