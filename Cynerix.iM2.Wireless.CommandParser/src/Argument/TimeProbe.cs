using System;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>Contains all time related properties regarding last transmission</summary>
    public class TimeProbe
    {
        /// <summary>Gets time of last transmission. (As DataTime.ToBinary())</summary>
        /// <value>To.</value>
        public long To { get; private set; }

        /// <summary>Gets the time in s between wireless module wakeup and end of transmission and start back to sleep</summary>
        /// <value>Tb</value>
        public int Tb { get; private set; }

        /// <summary>Gets now, represents the time of arrival of the transmission (As DataTime.ToBinary())</summary>
        /// <value>Tr</value>
        public long Tr { get; private set; }

        internal TimeProbe(byte[] data)
        {
            // Tr is taken from the local clock when the response is parsed, not from the payload.
            Tr = DateTime.Now.ToBinary();
            var bai = new ByteArrayIterator(data);

            // Needs 12 bytes: an 8-byte To value, then a 4-byte Tb.
            To = BitConverter.ToInt64(bai.NextItem(8), 0);
            Tb = BitConverter.ToInt32(bai.NextItem(4), 0);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("[To:{0};Tb:{1};Tr{2}]", To, Tb, Tr);
        }
    }
}
