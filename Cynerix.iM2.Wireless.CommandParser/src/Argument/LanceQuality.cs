using Cynerix.iM2.Wireless.CommandParser.Exceptions;
using Cynerix.iM2.Wireless.CommandParser.Utils;
using System;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>
    /// Hold the lance quality status and the resistance
    /// </summary>
    public class LanceQuality
    {
        /// <summary>
        /// Gets/sets the status
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Gets/sets The resistance
        /// </summary>
        public ushort Resistance { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LanceQuality" /> class.
        /// </summary>
        public LanceQuality()
        {
        }

        internal LanceQuality(byte[] data)
        {
            // parse data
            var bai = new ByteArrayIterator(data);
            // Needs 3 bytes: a status byte where any nonzero value is true, then a 2-byte
            // resistance.
            Status = BitConverter.ToBoolean(bai.NextItem(1), 0);
            Resistance = BitConverter.ToUInt16(bai.NextItem(2), 0);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("[Status: {0} Resistance {1}]", Status, Resistance);
        }
    }
}
