namespace Cynerix.iM2.Level2.Messaging.Telegrams
{
    /// <summary>
    /// The header in front of a message: its id and the number of data bytes that follow.
    /// </summary>
    public class HeaderTelegram
    {
        public byte MessageId { get; set; }

        public ushort DataCount { get; set; }
    }
}
