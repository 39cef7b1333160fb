/*
 * Sends a two-byte payload: the PanCoordinator value as a byte, then the pan id byte.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SetPanIdCommand : WirelessCommand
  {
    public SetPanIdCommand(PanCoordinator coordinator, byte panId) : base(CommandCode.SetPanId)
    {
      this.Request.Data = new byte[] {(byte)coordinator, panId };
    }
  }
}
