namespace Cynerix.iM2.Level2.Messaging.Telegrams
{
    /// <summary>
    /// The value of a telegram that carries no payload.
    /// </summary>
    public sealed class EmptyValue
    {
        public static EmptyValue Instance { get; } = new EmptyValue();

        private EmptyValue()
        {
        }
    }
}
