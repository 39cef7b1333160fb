using System;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Command;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Command.Obsolete;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Exceptions;
using Xunit;

namespace Cynerix.iM2.Wireless.CommandParser.Tests
{
    public class WirelessCommandTests
    {
        // What the driver sends: the command code, then DataToSend (sequence byte + payload).
        private static byte[] Frame(WirelessCommand command, byte sequence)
        {
            // Must be called before DataToSend, whose first byte is this sequence number.
            command.CreateRequestSequenceNumber(sequence);
            var data = command.DataToSend;
            var frame = new byte[data.Length + 1];
            // The command code is not part of DataToSend.
            frame[0] = (byte)command.Request.CommandCode;
            data.CopyTo(frame, 1);
            return frame;
        }

        [Fact]
        public void Request_IsCodeSequenceAndLittleEndianPayload()
        {
            var command = new SetBurnoutCommand(new Burnout(0, true, 1500), new Burnout(1, false, 1500));

            // 0x26 is the code and 07 the sequence. Each burnout then adds its channel, its
            // enabled flag and 1500 as little-endian 0x05DC (DC-05).
            Assert.Equal("26-07-00-01-DC-05-01-00-DC-05", BitConverter.ToString(Frame(command, 7)));
        }

        [Fact]
        public void Reply_IsMatchedValidatedAndParsed()
        {
            var command = new GetCalibrationCommand(2, GainValue.x8);
            Frame(command, 9);

            // Sequence 9 as sent, status 0, then offset −12 as a little-endian Int32 (F4 FF FF
            // FF).
            var reply = new byte[] { 9, 0, 0xF4, 0xFF, 0xFF, 0xFF, 0, 0, 0, 0, 0, 0, 0x80, 0x3F };
            command.ReceivedData = reply;
            command.Response.Validate();
            var calibration = command.Parse();

            Assert.Equal(command.SequenceNumber.Request, command.SequenceNumber.Response);
            // A reply carries the request code plus one.
            Assert.Equal(CommandCode.GetCalibrationData + 1, command.Response.CommandCode);
            Assert.Equal(2, calibration.Channel);
            Assert.Equal(GainValue.x8, calibration.Gain);
            Assert.Equal(-12, calibration.OffsetCorrection);
            Assert.Equal(0.0078125, calibration.GainCorrection);
        }

        [Fact]
        public void Reply_WithErrorCode_RaisesResponseException()
        {
            var command = new ProgramGetResultCommand();
            Frame(command, 3);
            // Sequence 3 matches, but the second byte is non-zero.
            command.ReceivedData = new byte[] { 3, 3 };

            Assert.Throws<ResponseException>(() => command.Response.Validate());
        }

        [Fact]
        public void SanityQuery_UsesItsOwnCode()
        {
            var command = new ProgramGetSanityCommand();

            Assert.Equal(0x38, (byte)command.Request.CommandCode);
            Assert.Equal(0x39, (byte)command.Response.CommandCode);
        }

        [Fact]
        public void Status_OfTheOldSteelModule_HasNoProductOrProtocol()
        {
            // id(8) firmware(2) bootloader(2) place(1) status(4) rtc(4) battery(1): 22 bytes after the code byte.
            var command = new StatusCommand();
            // 0x5A, 0x34, 0x12 read little-endian give module ID 0x12345A.
            command.ReceivedData = new byte[] { 0x5A, 0x34, 0x12, 0, 0, 0, 0, 0, 7, 1, 2, 1, 2, 1, 0, 0, 0, 0, 0, 0, 0, 80 };
            var status = command.Parse();

            Assert.Equal(0x12345Au, status.ModuleID);
            Assert.Equal(RunMode.Normal, status.RunMode);
            Assert.Equal(80, status.BatteryCharge);
            // 255 when this shorter status carries no product ID.
            Assert.Equal(255, status.ProductId);
        }

        [Fact]
        public void ObsoleteCommand_SendsNoSequenceNumberAndMatchesItsReply()
        {
            var command = new SetRunModeObsoleteCommand(RunMode.Normal);

            // Only code 0x22 and one payload byte are sent. The sequence 5 passed in does not
            // appear.
            Assert.Equal("22-01", BitConverter.ToString(Frame(command, 5)));
            // A one-byte reply with no sequence number still counts as matched.
            command.ReceivedData = new byte[] { 0 };
            command.Response.Validate();
            Assert.Equal(command.SequenceNumber.Request, command.SequenceNumber.Response);
        }
    }
}
