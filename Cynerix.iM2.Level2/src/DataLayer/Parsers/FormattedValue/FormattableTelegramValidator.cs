/*
 * Checks a telegram definition before use. It splits the text into bracketed fields and plain-text
 * runs, then accepts the definition only if every piece is taken by one of the chunk classes that
 * TelegramChunkFactory uses, and every value field names a known property. The first piece that no
 * class accepts makes it return false.
 */
namespace Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue
{
    #region Using
    using System.Linq;
    using System.Text.RegularExpressions;

    #endregion

    public class FormattableTelegramValidator
    {
        /// <summary>
        /// An empty definition yields no pieces and so is valid. Names compare exactly through
        /// Contains, so 'weight' does not match a 'Weight' entry.
        /// </summary>
        public bool IsValid(string telegramDefinition, string[] propertyNamesInDataContainer)
        {
            string[] strings = this.RetrieveStringChunks(telegramDefinition);

            foreach (var text in strings)
            {
                if (TextTelegramChunk.CanHandle(text))
                {
                    continue;
                }

                var telegramChunkElement = text.Trim(new char[] { '[', ']' });
                if (ControlCharTelegramChunk.CanHandle(telegramChunkElement))
                {
                    continue;
                }

                if (ValueTextTelegramChunk.CanHandle(telegramChunkElement) && propertyNamesInDataContainer.Contains(telegramChunkElement))
                {
                    continue;
                }

                // Only the part before the colon must be a known name; for 'Net:FH' the name
                // checked is 'Net'.
                if (ValueTelegramChunk.CanHandle(telegramChunkElement) && propertyNamesInDataContainer.Contains(ValueTelegramChunk.GetPropertyName(telegramChunkElement)))
                {
                    continue;
                }

                return false;
            }

            return true;
        }

        private string[] RetrieveStringChunks(string target)
        {
            return Regex.Matches(target, @"\[([^\]]+)\]|[^\[\]]+")
                        .OfType<Match>()
                        .Select(m => m.Value)
                        .ToArray();
        }
    }
}
