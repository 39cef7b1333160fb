using System;
using System.Reflection;
using System.Text;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>Hold the non-volatile parameters</summary>
    /// <seealso cref="IBitConverter" />
    public class NonVolatileParameter : IBitConverter
    {
        /// <summary>Gets the search time (in s)  reserved for attempts to connect to an existing IM2 Wireless network</summary>
        /// <value>The search for server maximum.</value>
        public ushort SearchForServerMax { get; set; }

        /// <summary>Gets the maximum time during which the wireless module attempts to synchronize search for network after that a new PAN ID is set</summary>
        /// <value>The time synchronize new pan identifier.</value>
        public ushort TimeSyncNewPanId { get; set; }

        /// <summary>Gets the time the module shall not scan for network after an unsuccessful ‘time synchronize new Pan id’ scan.</summary>
        /// <value>The time retry synchronize.</value>
        public ushort TimeRetryToSync { get; set; }

        /// <summary>If bit = 0, it is forbidden to join a network and pairing is enabled</summary>
        /// <value>The pan pairing.</value>
        public byte PanPairing { get; set; }

        /// <summary>Thermo Coupler amplifying factor</summary>
        /// <value>The thermocouple gain.</value>
        public byte ThermocoupleGain { get; set; }

        /// <summary>if bit = 1, The module goes to Overtemperature state when temperature higher than 65°C.
        /// If bit = 0then overtemperature detection is deactivated</summary>
        /// <value>The overtemperature.</value>
        public byte Overtemperature { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NonVolatileParameter" /> class.
        /// </summary>
        public NonVolatileParameter()
        {
        }

        /// <summary>
        /// Expects 17 bytes: 2 reserved, three 2-byte timing values, 6 reserved, then the pairing,
        /// gain and overtemperature bytes.
        /// </summary>
        internal NonVolatileParameter(byte[] data)
        {
            // parse data
            var bai = new ByteArrayIterator(data);

            // Skip reserved bytes
            // ReSharper disable once UnusedVariable
            var reserved1 = bai.NextItem(2);

            // Reserved bytes are read and dropped so the following fields land at their fixed
            // offsets.
            SearchForServerMax = BitConverter.ToUInt16(bai.NextItem(2), 0);
            TimeSyncNewPanId = BitConverter.ToUInt16(bai.NextItem(2), 0);
            TimeRetryToSync = BitConverter.ToUInt16(bai.NextItem(2), 0);

            // Skip reserved bytes
            // ReSharper disable once UnusedVariable
            var reserved2 = bai.NextItem(6);

            // The last three fields are single bytes taken as they are.
            PanPairing = bai.NextItem(1)[0];
            ThermocoupleGain = bai.NextItem(1)[0];
            Overtemperature = bai.NextItem(1)[0];
        }

        /// <summary>Gets the settings converted to a byte array.</summary>
        /// <returns>The current setting as byte array.</returns>
        public byte[] GetBytes()
        {
            // Reserved areas are written as zeros so the 17-byte layout mirrors the parsing
            // constructor.
            return ByteArray.Create(
                new byte[2], // Reserved
                BitConverter.GetBytes(SearchForServerMax),
                BitConverter.GetBytes(TimeSyncNewPanId),
                BitConverter.GetBytes(TimeRetryToSync), 
                new byte[6], // Reserved
                ByteArray.ToArray(PanPairing), 
                ByteArray.ToArray(ThermocoupleGain), 
                ByteArray.ToArray(Overtemperature));
        }

        /// <inheritdoc />
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("[");

            // Lists every public instance property by reflection, so new properties show up
            // without changing this method.
            foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                builder.Append(string.Format("{0}:{1};", propertyInfo.Name, propertyInfo.GetValue(this, null)));
            }

            builder.Append("]");

            return builder.ToString();
        }
    }
}
