/*
 * Turns the lance check on or off for a primary channel. The payload is the channel byte followed
 * by 1 for enable or 0 for disable.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class PerformLanceCheckCommand : WirelessCommand
  {
    public PerformLanceCheckCommand(byte primaryChannelNumber, bool enable) : base(CommandCode.LanceCheck)
    {
      this.Request.Data = new byte[]{primaryChannelNumber, enable ? (byte)1 : (byte)0};
    }
  }
}
