/*
 * Acknowledges a probe removal with a request whose payload is set to an empty array.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class ProbeRemovalAckCommand : WirelessCommand
  {
    public ProbeRemovalAckCommand() : base(CommandCode.ProbeRemovalAck)
    {
      this.Request.Data = new byte[0];
    }
  }
}
