using System;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>Extended version of OccurredEvent to contain the date time parsed from timestamp</summary>
    public class OccurredEventExtended
    {
        /// <summary>Event which occurred</summary>
        /// <value>The event.</value>
        public OccurredEvent Event { get; private set; }

        /// <summary>Gets the translated local time.</summary>
        /// <value>The translated local time.</value>
        public DateTime TranslatedLocalTime { get; private set; }

        /// <summary>Initializes a new instance of the <see cref="OccurredEventExtended" /> class.</summary>
        /// <param name="occurredEvent">The occurred event.</param>
        /// <param name="translatedLocalTime">The translated local time.</param>
        public OccurredEventExtended(OccurredEvent occurredEvent, DateTime translatedLocalTime)
        {
            // Pairs the raw event with a local time worked out by the caller; nothing is converted
            // here.
            Event = occurredEvent;
            TranslatedLocalTime = translatedLocalTime;
        }
    }
}
