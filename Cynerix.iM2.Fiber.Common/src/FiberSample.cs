using System;
using System.Text;
using Cynerix.iM2.Instrument.Common;

namespace Cynerix.iM2.Fiber.Common
{
    /// <summary>
    /// Defines a Cartridge Raw Sample data structure
    /// </summary>
    public class FiberSample : TimedSample
    {

        /// <summary>
        /// Temp and Voltage are virtual like the other fields, so a derived sample type can
        /// override them.
        /// </summary>
        virtual public double Temp { get; set; }
        virtual public double Voltage { get; set; }
 
        /// <summary>
        /// Gets or sets the ADC.
        /// </summary>
        virtual public double ADC { get; set; }

        /// <summary>
        /// Gets or sets the channel.
        /// </summary>
        virtual public InputChannel Channel { get; set; }


        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The summary spans several lines with no trailing newline after the channel line, so
            // callers can append their own separator.
            StringBuilder sb = new StringBuilder();

            // "0.00" rounds the timestamp to two decimals for display only; the stored value is
            // not changed.
            sb.AppendFormat("TimeStamp Cartridge : {0:0.00}  ", Timestamp);
            sb.AppendLine();

            sb.AppendFormat("Delta TimeStamp: {0}  ", DeltaTimestamp);
            sb.AppendLine();

            sb.AppendFormat("Index: {0}  ", Index);
            sb.AppendLine();

            sb.AppendFormat("ADC: {0:0.00} Voltage: {1:0.00} Temp: {2:0.00} ", ADC, Voltage, Temp);
            sb.AppendLine();

            // Channel prints as its member name, such as AIN1, rather than its byte value.
            sb.AppendFormat("InputChannel: {0}  ", Channel);

            return sb.ToString();
        }
    }
}
