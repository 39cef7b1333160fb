namespace Cynerix.iM2.Level2.Entities.Factories
{
    /// <summary>
    /// Exposes a Factory Method (Factory Pattern) to <c>Create</c> a Telegram.
    /// </summary>
    public class TelegramFactory
    {
        /// <summary>
        /// Value given to each new ValueTelegram; null or empty leaves Value unset.
        /// </summary>
        private readonly string _defaultTelegramValue;
        /// <summary>
        /// Creates a new <see cref="TelegramFactory"/> instance
        /// </summary>
        public TelegramFactory() : this(string.Empty)
        {
        }

        /// <summary>
        /// Creates a new <see cref="TelegramFactory"/> instance
        /// </summary>
        public TelegramFactory(string defaultTelegramValue)
        {
            _defaultTelegramValue = defaultTelegramValue;
        }

        /// <summary>
        /// Creates a new <see cref="ValueTelegram"/> instance
        /// </summary>
        public virtual ValueTelegram CreateValueTelegram()
        {
            var valueTelegram = new ValueTelegram();
            if (!string.IsNullOrEmpty(_defaultTelegramValue))
            {
                // Set through the property, so the default goes through change tracking and
                // validation like any other edit.
                valueTelegram.Value = _defaultTelegramValue;
            }
            
            return valueTelegram;
        }
    }
}
