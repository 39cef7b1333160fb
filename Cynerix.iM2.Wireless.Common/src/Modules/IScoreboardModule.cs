namespace Cynerix.iM2.Wireless.Common.Modules
{
    /// <summary>
    /// Represents a scoreboard module.
    /// </summary>
    public interface IScoreboardModule : IDipModule
    {
        /// <summary>
        /// Write data to the scoreboard module's data field.
        /// </summary>
        /// <param name="data"></param>
        void WriteData(byte[] data);
    }
}
