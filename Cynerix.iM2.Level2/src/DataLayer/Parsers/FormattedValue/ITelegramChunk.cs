namespace Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue
{
    /// <summary>
    /// Denotes a chunk of encoded telegram data (e.g. can be used for input or output).
    /// </summary>
    internal interface ITelegramChunk
    {
        /// <summary>
        /// Gets encoded data for this chunk.
        /// </summary>
        /// <returns>The encoded data for this chunk.</returns>
        byte[] GetBytes();
    }
}
