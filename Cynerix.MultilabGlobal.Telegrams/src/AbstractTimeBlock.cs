using System;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// Abstract type for a telegram block, which holds a time point.
    /// </summary>
    public abstract class AbstractTimeBlock : TelegramBlockBaseFormat
    {
        /// <summary>
        /// Creates a new version of the AbstractTimeBlock
        /// </summary>
        protected AbstractTimeBlock(): this(new DateTime())
        { }
        /// <summary>
        /// Creates a new version of the AbstractTimeBlock
        /// </summary>
        protected AbstractTimeBlock(string formatString):this(new DateTime(formatString))
        { }
        /// <summary>
        /// Creates a new version of the AbstractTimeBlock
        /// </summary>
        protected AbstractTimeBlock(FormatBase format): base(EnsureFormatSet(format)){}
        /// <summary>
        /// Falls back to the telegram DateTime formatter, not System.DateTime, which is why the
        /// class is qualified in GetBytes.
        /// </summary>
        static FormatBase EnsureFormatSet(FormatBase format)
        {
            return format ?? new DateTime();
        }
        /// <summary>
        /// Converts the specified DateTime to a <see cref="byte[]"/> using wthe configured formatter.
        /// </summary>
        /// <param name="time">The time that should be converted.</param>
        /// <returns></returns>
        public byte[] GetBytes(System.DateTime? time)
        {
            if (Format != null)
            {
                // A null time is passed through, so the formatter decides how an absent time is
                // written.
                return Format.GetBytes(time);
            }
            throw new NullReferenceException("No formatter specified");
        }

        /// <summary>
        /// Gets all supported formatters for this block.
        /// </summary>
        /// <returns></returns>
        public override Type[] GetAdvicedFormatters()
        {
            return new[] { typeof(DateTime) };
        }
    }
}
