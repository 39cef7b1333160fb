/*
 * Sends power management settings, using the bytes PowerSetting produces as the payload. It adds
 * no framing of its own and defines no parser.
 */
using System.Text;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SetPowerManagementCommand : WirelessCommand
  {
    public SetPowerManagementCommand(PowerSetting powerSetting) 
      : base(CommandCode.SetPowerManagement)
    {
      Request.Data = powerSetting.GetBytes();
    }
  }
}
