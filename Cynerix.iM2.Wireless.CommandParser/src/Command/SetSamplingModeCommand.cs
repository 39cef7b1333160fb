/*
 * Sends the bytes a SamplingModeSetting produces as the payload of a SetBathLevelPostCalculation
 * request.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SetSamplingModeCommand : WirelessCommand
  {
    public SetSamplingModeCommand(SamplingModeSetting setting) : base(CommandCode.SetBathLevelPostCalculation)
    {
      Request.Data = setting.GetBytes();
    }
  }
}
