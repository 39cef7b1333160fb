/*
 * Turns a telegram pattern into an ordered array of chunk objects. The pattern is cut by
 * SplitExpression, and each piece goes to the first chunk class whose CanHandle accepts it;
 * bracketed pieces are tested after their brackets are stripped. Value chunks keep the data
 * container and read it only when their bytes are asked for.
 */
namespace Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue
{
    #region Using
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    #endregion

    internal class TelegramChunkFactory
    {
        /// <summary>
        /// Matches either a bracketed run of at least one non-']' character or a run without
        /// brackets. For example, 'A[Weight]B[Net:FL]' gives 'A', '[Weight]', 'B' and '[Net:FL]',
        /// while '[]' or a lone '[' yields nothing.
        /// </summary>
        internal const string SplitExpression = @"\[([^\]]+)\]|[^\[\]]+";

        public ITelegramChunk[] CreateChunks(string telegramDefinition, object dataContainer, IFormatProvider formatProvider)
        {
            var telegramChunks = this.RetrieveStringChunks(telegramDefinition);
            var chunks = new List<ITelegramChunk>();

            foreach (var text in telegramChunks)
            {
                if (TextTelegramChunk.CanHandle(text))
                {
                    chunks.Add(new TextTelegramChunk(text));
                }
                else
                {
                    var telegramChunkElement = text.Trim(new char[] { '[', ']' });
                    if (ControlCharTelegramChunk.CanHandle(telegramChunkElement))
                    {
                        chunks.Add(new ControlCharTelegramChunk(telegramChunkElement));
                    }
                    else if (ValueTextTelegramChunk.CanHandle(telegramChunkElement))
                    {
                        chunks.Add(new ValueTextTelegramChunk(telegramChunkElement, dataContainer));
                    }
                    else if (ValueTelegramChunk.CanHandle(telegramChunkElement))
                    {
                        chunks.Add(new ValueTelegramChunk(telegramChunkElement, dataContainer, formatProvider));
                    }
                }
            }

            // Pieces that no class accepted are left out without error, so the result can be
            // shorter than the list of pieces.
            return chunks.ToArray();
        }

        private string[] RetrieveStringChunks(string target)
        {
            return Regex.Matches(target, SplitExpression)
                        .OfType<Match>()
                        .Select(m => m.Value)
                        .ToArray();
        }
    }
}
