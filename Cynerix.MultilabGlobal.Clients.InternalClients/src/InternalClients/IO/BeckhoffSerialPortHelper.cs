/*
 * Converts serial settings into one-byte codes and gives fixed integer offsets for two ports. The
 * byte arrays hold single codes from fixed tables, and each of the four methods stands alone.
 * Offsets depend only on which port is chosen.
 */
using System;
using System.IO.Ports;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.IO
{
    public static class BeckhoffSerialPortHelper
    {
        /// <summary>
        /// Each supported case returns a new one-byte array. For 2 stop bits the code is the 1 stop
        /// bit code plus 8. For example, 8 data bits, no parity and 1 stop bit gives 3, and the
        /// same with 2 stop bits gives 11.
        /// </summary>
        public static byte[] TranslateDataFrame(int dataBit, int stopBit, Parity parity)
        {
            if (dataBit == 7 && parity == Parity.Even && stopBit == 1)
            {
                return new byte[] { 1 };
            }

            if (dataBit == 7 && parity == Parity.Odd && stopBit == 1)
            {
                return new byte[] { 2 };
            }

            if (dataBit == 8 && parity == Parity.None && stopBit == 1)
            {
                return new byte[] { 3 };
            }

            if (dataBit == 8 && parity == Parity.Even && stopBit == 1)
            {
                return new byte[] { 4 };
            }

            if (dataBit == 8 && parity == Parity.Odd && stopBit == 1)
            {
                return new byte[] { 5 };
            }

            if (dataBit == 7 && parity == Parity.Even && stopBit == 2)
            {
                return new byte[] { 9 };
            }

            if (dataBit == 7 && parity == Parity.Odd && stopBit == 2)
            {
                return new byte[] { 10 };
            }

            if (dataBit == 8 && parity == Parity.None && stopBit == 2)
            {
                return new byte[] { 11 };
            }

            if (dataBit == 8 && parity == Parity.Even && stopBit == 2)
            {
                return new byte[] { 12 };
            }

            if (dataBit == 8 && parity == Parity.Odd && stopBit == 2)
            {
                return new byte[] { 13 };
            }

            // Any other combination, such as 7 data bits with no parity or 1.5 stop bits, silently
            // falls back to 3, the same code as 8 data bits, no parity and 1 stop bit.
            return new byte[]{3};
        }

        public static byte[] TranslateBaudRate(int baudrate)
        {
            switch (baudrate)
            {
                case 300:
                    return new byte[] { 1 };
                case 600:
                    return new byte[] { 2 };
                case 1200:
                    return new byte[] { 3 };
                case 2400:
                    return new byte[] { 4 };
                case 4800:
                    return new byte[] { 5 };
                case 9600:
                    return new byte[] { 6 };
                case 19200:
                    return new byte[] { 7 };
                case 38400:
                    return new byte[] { 8 };
                case 57600:
                    return new byte[] { 9 };
                case 115200:
                    return new byte[] { 10 };
                // 12000 and 14400 map to 14 and 15, outside the 1 to 10 run used by the standard
                // rates above.
                case 12000:
                    return new byte[] { 14 };
                case 14400:
                    return new byte[] { 15 };
                default:
                    // An unlisted baud rate gets code 6, the same as 9600, instead of an error.
                    return new byte[] { 6 };
            }
        }

        /// <summary>
        /// Each byte-order branch lists the same bytes in reverse, so BitConverter gives the same
        /// integer on both little-endian and big-endian machines. The second port's value is the
        /// first port's plus 0x00100000.
        /// </summary>
        public static int BaudRateOffset(bool firstPort)
        {
            if (firstPort)
            {
                if (BitConverter.IsLittleEndian)
                {
                    return BitConverter.ToInt32(new byte[] {0x11, 0x00, 0x00, 0x80}, 0);
                }
                
                return BitConverter.ToInt32(new byte[] { 0x80, 0x00, 0x00, 0x11 }, 0);
            }

            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToInt32(new byte[] { 0x11, 0x00, 0x10, 0x80 }, 0);
            }

            return BitConverter.ToInt32(new byte[] { 0x80, 0x10, 0x00, 0x11 }, 0);
        }

        /// <summary>
        /// Built the same way as BaudRateOffset. Only the low byte differs, 0x15 here against 0x11
        /// there, and the second port again adds 0x00100000.
        /// </summary>
        public static int DataFrameOffset(bool firstPort)
        {
            if (firstPort)
            {
                if (BitConverter.IsLittleEndian)
                {
                    return BitConverter.ToInt32(new byte[] { 0x15, 0x00, 0x00, 0x80 }, 0);
                }
                
                return BitConverter.ToInt32(new byte[] { 0x80, 0x00, 0x00, 0x15 }, 0);
            }

            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToInt32(new byte[] { 0x15, 0x00, 0x10, 0x80 }, 0);
            }

            return BitConverter.ToInt32(new byte[] { 0x80, 0x10, 0x00, 0x15 }, 0);
        }
    }
}
