/*
 * Sends a reset request whose single payload byte is the numeric value of the ResetCommon
 * argument.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class ResetCommand : WirelessCommand
  {
    public ResetCommand(ResetCommon common) : base(CommandCode.ResetCommand)
    {
      this.Request.Data = ByteArray.ToArray((byte) common);
    }
  }
}
