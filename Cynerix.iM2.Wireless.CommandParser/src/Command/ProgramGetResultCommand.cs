/*
 * Sends the ProgramGetResult request with an empty payload. Its reply is left to the base response
 * handling.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class ProgramGetResultCommand : WirelessCommand
  {
    public ProgramGetResultCommand() : base(CommandCode.ProgramGetResult)
    {
      this.Request.Data = new byte[0];
    }
  }
}
