/*
 * Event data carrying one settable DateTime; a default-constructed instance holds
 * DateTime.MinValue.
 */
using System;

namespace Cynerix.iM2.Instrument.Common
{
    public class DateTimeEventArgs : EventArgs
    {
        public DateTimeEventArgs() : this(DateTime.MinValue)
        {
        }

        public DateTimeEventArgs(DateTime dateTime)
        {
            DateTime = dateTime;
        }

        public DateTime DateTime
        {
            get;
            set;
        }
    }
}
