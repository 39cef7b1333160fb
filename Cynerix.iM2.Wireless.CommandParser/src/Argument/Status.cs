/*
 * Decodes a binary status frame into read-only properties by reading fixed-size fields in a set
 * order through a ByteArrayIterator and converting them with BitConverter, so multi-byte values
 * follow the host's byte order. The internal constructor does all the work: it hands the flag
 * bytes to ParseStatusField, and the frame length decides whether product and protocol bytes are
 * read or set to 255. ToString renders every property, with ModuleID in hexadecimal.
 */
using System;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    public class Status
    {
        /// <summary>
        /// A 22-byte frame carries no product or protocol bytes: 8+2+2+1+4+4+1 fills it exactly,
        /// so this length marks the older frame.
        /// </summary>
        private const byte WirelessSteelStatusLength = 22;

        public UInt64 ModuleID { get; private set; }

        public UInt16 FirmwareAppVersion { get; private set; }

        public UInt16 BootloaderAppVersion { get; private set; }

        public byte RequestedPlace { get; private set; }

        public RunMode RunMode { get; private set; }

        public bool ProbeRemoved { get; private set; }

        public bool Relocated { get; private set; }

        public Int32 RtcTimestamp { get; private set; }

        public byte BatteryCharge { get; private set; }

        public byte ProductId { get; private set; }

        public byte ProtocolVersion { get; private set; }

        /// <summary>
        /// Byte offsets: ModuleID 0–7, versions 8–11, RequestedPlace 12, status field 13–16,
        /// RtcTimestamp 17–20, BatteryCharge 21, then ProductId 22 and ProtocolVersion 23 in the
        /// longer frame, which therefore needs at least 24 bytes.
        /// </summary>
        internal Status(byte[] data)
        {
            var byteArrayIterator = new ByteArrayIterator(data);

            this.ModuleID = BitConverter.ToUInt64(byteArrayIterator.NextItem(8), 0);
            this.FirmwareAppVersion = BitConverter.ToUInt16(byteArrayIterator.NextItem(2), 0);
            this.BootloaderAppVersion = BitConverter.ToUInt16(byteArrayIterator.NextItem(2), 0);
            this.RequestedPlace = byteArrayIterator.NextItem(1)[0];
            // Only the first of these four bytes is decoded, but all four are taken so that
            // RtcTimestamp starts at offset 17.
            this.ParseStatusField(byteArrayIterator.NextItem(4));
            this.RtcTimestamp = BitConverter.ToInt32(byteArrayIterator.NextItem(4), 0);
            this.BatteryCharge = byteArrayIterator.NextItem(1)[0];

            // Any length other than 22 is read as the longer frame, so a shorter frame fails on
            // the extra reads.
            if (data.Length == Status.WirelessSteelStatusLength)
            {
                // 255 marks a value that the 22-byte frame does not carry.
                this.ProductId = 255;
                this.ProtocolVersion = 255;
            }
            else
            {
                this.ProductId = byteArrayIterator.NextItem(1)[0];
                this.ProtocolVersion = byteArrayIterator.NextItem(1)[0];
            }
        }

        public override string ToString()
        {
            return String.Format(
                "[ModuleID:{0:x};FirmwareAppVersion:{1};BootloaderAppVersion:{2};" + 
                "RequestedPlace:{3};ProbeRemoved:{4};Relocated:{5};RunMode:{6};" +
                "RtcTimestamp:{7};BatteryCharge:{8};" +
                "ProductId:{9};ProtocolVersion:{10};]",
                this.ModuleID,
                this.FirmwareAppVersion,
                this.BootloaderAppVersion,
                this.RequestedPlace,
                this.ProbeRemoved,
                this.Relocated,
                this.RunMode,
                this.RtcTimestamp,
                this.BatteryCharge,
                this.ProductId,
                this.ProtocolVersion);
        }

        /// <summary>
        /// Example: a first byte of 0x19 sets bit 3 (ProbeRemoved) and bit 4 (Relocated), and 0x19
        /// &amp; 0x07 = 1 gives RunMode.Normal.
        /// </summary>
        private void ParseStatusField(byte[] statusField)
        {
            var flags = (StatusFlags)statusField[0];

            this.ProbeRemoved = (flags & StatusFlags.ProbeRemoved) == 
                StatusFlags.ProbeRemoved;
            this.Relocated = (flags & StatusFlags.ModuleRelocated) == 
                StatusFlags.ModuleRelocated;
            // The mask keeps bits 0–2, so the cast always lands on one of RunMode's eight named
            // values, 0 to 7.
            this.RunMode = (RunMode)((byte)flags & (byte)StatusFlags.RunModeMask);
        }
    }
}
