/*
 * Sends the ProgramFirst request with its payload set to an empty array. No parser is defined.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class ProgramFirstCommand : WirelessCommand
  {
    public ProgramFirstCommand()
      : base(CommandCode.ProgramFirst)
    {
      this.Request.Data = new byte[0];
    }
  }
}
