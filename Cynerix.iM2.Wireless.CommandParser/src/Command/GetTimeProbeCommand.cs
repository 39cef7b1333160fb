/*
 * Sends the host's current local time as the eight bytes of DateTime.ToBinary, which also encode
 * the DateTime kind. The reply is parsed into a TimeProbe, and this command allows 3 retries
 * instead of the default 10.
 */
using System;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class GetTimeProbeCommand : WirelessCommand, IParser<TimeProbe>
  {
    public GetTimeProbeCommand() : base(CommandCode.GetTimeProbe)
    {
      this.Request.Data = BitConverter.GetBytes(DateTime.Now.ToBinary());
    }

    public TimeProbe Parse()
    {
      return new TimeProbe(this.Response.Data);
    }

    public override byte NumberOfRetries
    {
      get
      {
        return 3;
      }
    }
  }
}
