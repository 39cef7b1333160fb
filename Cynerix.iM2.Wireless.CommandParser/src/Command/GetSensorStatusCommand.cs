/*
 * Requests sensor status for one subcommand, sent as a single byte. The first four reply bytes are
 * read as a 32-bit unsigned value in the machine's byte order, and a reply shorter than four bytes
 * throws.
 */
using System;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Utils;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;


namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class GetSensorStatusCommand : WirelessCommand, IParser<uint> 
  {
    public GetSensorStatusCommand(SensorStatusSubcommand subcommand) : base(CommandCode.GetSensorStatus)
    {
      this.Request.Data = ByteArray.ToArray((byte) subcommand);
    }

    public UInt32 Parse()
    {
      return BitConverter.ToUInt32(this.Response.Data, 0);
    }
  }
}
