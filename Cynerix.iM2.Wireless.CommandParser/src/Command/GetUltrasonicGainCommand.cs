/*
 * Requests the ultrasonic gain settings without setting any request data, and builds
 * UltrasonicGains from the reply bytes.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class GetUltrasonicGainCommand : WirelessCommand, IParser<UltrasonicGains>
  {
    public GetUltrasonicGainCommand() : base(CommandCode.GetUltrasonicGain) { }

    public UltrasonicGains Parse()
    {
      return new UltrasonicGains(Response.Data);
    }
  }
}
