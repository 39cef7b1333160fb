/*
 * Wraps plain telegram text and encodes it as ASCII. CanHandle accepts any text not starting with
 * "[", including empty text, which yields no bytes.
 */
using System.Text;

namespace Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue
{
    internal class TextTelegramChunk : ITelegramChunk
    {
        private readonly string _text;

        public TextTelegramChunk(string text)
        {
            _text = text;
        }

        public static bool CanHandle(string text)
        {
            return !text.StartsWith("[");
        }

        public byte[] GetBytes()
        {
            // Characters outside 0–127 become '?'.
            return Encoding.ASCII.GetBytes(_text);
        }
    }
}
