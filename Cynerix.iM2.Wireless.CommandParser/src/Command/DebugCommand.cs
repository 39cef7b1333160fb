using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  /// <summary>
  /// Builds a debug request whose payload is the sub-command key followed by any parameters. For
  /// example, key 2 with parameters 7 and 8 sends 2, 7, 8.
  /// </summary>
  public class DebugCommand : WirelessCommand
  {
    public DebugCommand(byte subCommandKey, params byte[] parameters) : base(CommandCode.Debug)
    {
      Request.Data = ByteArray.Create(subCommandKey.ToArray(), parameters);
    }
  }
}
