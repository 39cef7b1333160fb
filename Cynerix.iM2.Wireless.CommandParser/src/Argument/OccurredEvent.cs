using System;
using System.Linq;
using Cynerix.iM2.Wireless.CommandParser.Command;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>Structure holding data of an occurred event</summary>
    public class OccurredEvent
    {
        /// <summary>Gets the time stamp when it occurred.<remarks><para>Expressed in 1/10th of s</para></remarks></summary>
        /// <value>The time stamp.</value>
        public int TimeStamp { get; private set; }

        /// <summary>Gets the type of the event which occurred.<remarks> This describes what kind of event occurred (e.g. module
        /// was triggered)</remarks></summary>
        /// <value>The type of the occurred event.</value>
        public EventType OccurredEventType { get; private set; }

        internal OccurredEvent(byte[] data)
        {
            var bai = new ByteArrayIterator(data);

            // Needs 5 bytes: a 4-byte timestamp in tenths of a second, then one byte cast to the
            // event type without range checking.
            TimeStamp = BitConverter.ToInt32(bai.NextItem(4), 0);
            OccurredEventType = (EventType)bai.NextItem(1).First();
        }
    }
}
