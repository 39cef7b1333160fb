/*
 * Sends a bath level setting, using the bytes the BathLevelSetting produces as the whole payload.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SetBathLevelCommand : WirelessCommand
  {
    public SetBathLevelCommand(BathLevelSetting setting) : base(CommandCode.SetBathLevel)
    {
      Request.Data = setting.GetBytes();
    }
  }
}
