/*
 * Serial output settings that extend the shared output settings with port, framing, protocol and
 * line-control flags. The SerialMode property has no storage of its own and works over two stored
 * flags, SelectTTY_RS232 and RS232Active. Reading it reports TTY when both flags are false, RS232
 * when both are true, and Undefined otherwise. Writing it sets those two flags, and for RS232 it
 * also clears the four line flags.
 */
namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    using Cynerix.MultilabGlobal.Service.General.Enums;
    using System;
    using System.IO.Ports;
    using System.Runtime.Serialization;

    public class MlgOperationArgumentOutputSettingsSerial : MlgOperationArgumentOutputSettings
    {
        public enum SerialModes
        {
            TTY = 1,
            RS232 = 2,
            /// <summary>
            /// The getter returns this when the two flags disagree, for example SelectTTY_RS232
            /// true with RS232Active false; setting it throws.
            /// </summary>
            Undefined = int.MaxValue
        };

        public MlgOperationArgumentOutputSettingsSerial()
        {
            // The implicit base constructor has already run by this point, so OnCheckMate is also
            // true.
            Loopback = false;
        }

        public String COMPort { get; set; }

        public Int32 BaudRate { get; set; }

        public Parity Parity { get; set; }

        public Int32 DataBit { get; set; }

        public Handshake Handshake { get; set; }

        public StopBits StopBits { get; set; }

        public Protocol Protocol { get; set; }

        public Boolean HighPriority { get; set; }

        public Boolean Checksum { get; set; }

        public Int32 RemoteDBNr { get; set; }

        public Int32 SendDBNr { get; set; }

        public Boolean RxActive { get; set; }

        public Boolean RtsActive { get; set; }

        public Boolean TxActive { get; set; }

        public Boolean CtsActive { get; set; }

        public Boolean Loopback { get; set; }

        public Boolean SelectTTY_RS232 { get; set; }

        public Boolean RS232Active { get; set; }

        /// <summary>
        /// Excluded from data contract serialization, so only the two underlying flags are sent and
        /// the mode is recomputed from them when read.
        /// </summary>
        [IgnoreDataMember]
        public SerialModes SerialMode
        {
            get
            {
                // Reads the flags as the setter writes them: TTY both false, RS232 both true.
                if (!SelectTTY_RS232 && !RS232Active)
                {
                    return SerialModes.TTY;
                }

                if (SelectTTY_RS232 && RS232Active)
                {
                    return SerialModes.RS232;
                }

                return SerialModes.Undefined;
            }
            set
            {
                // An enum value outside these three cases matches no branch and leaves every flag
                // unchanged.
                switch (value)
                {
                    // TTY clears only the two mode flags; Rx, Rts, Tx and Cts keep their earlier
                    // values.
                    case SerialModes.TTY:
                        SelectTTY_RS232 = false;
                        RS232Active = false;
                        break;

                    case SerialModes.RS232:
                        SelectTTY_RS232 = true;
                        RS232Active = true;
                        RxActive = false;
                        RtsActive = false;
                        TxActive = false;
                        CtsActive = false;
                        break;

                    case SerialModes.Undefined:
                        throw new ArgumentException("Undefined state can't be set for serialMode (choose RS232 or TTY)");
                }
            }
        }
    }
}
