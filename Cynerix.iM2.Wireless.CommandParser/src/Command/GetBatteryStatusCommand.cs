/*
 * Requests one battery reading, chosen by a BatteryInformation value sent as a single byte. The
 * reply is read as a 16-bit unsigned value.
 */
using System;
using System.Linq;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class GetBatteryStatusCommand : WirelessCommand, IParser<ushort>
  {
    public GetBatteryStatusCommand(BatteryInformation requestBatteryInformation) : base(CommandCode.GetBatteryStatus)
    {
      Request.Data = ByteArray.ToArray((byte) requestBatteryInformation);
    }
    public ushort Parse()
    {
      // Reads the first two reply bytes in the machine's byte order. A reply shorter than two
      // bytes throws an ArgumentException.
      return BitConverter.ToUInt16(Response.Data, 0);
    }
  }
}
