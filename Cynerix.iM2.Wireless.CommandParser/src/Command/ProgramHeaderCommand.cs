/*
 * Sends the start address, end address and expected checksum as three 4-byte unsigned values in
 * the machine's byte order. That makes a 12-byte payload in that order.
 */
using System;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class ProgramHeaderCommand : WirelessCommand
  {
    public ProgramHeaderCommand(UInt32 startAddr, UInt32 endAddr, UInt32 expectedChecksum) : base(CommandCode.ProgramHeader)
    {
      Request.Data = ByteArray.Create(BitConverter.GetBytes(startAddr), BitConverter.GetBytes(endAddr), BitConverter.GetBytes(expectedChecksum));
    }
  }
}
