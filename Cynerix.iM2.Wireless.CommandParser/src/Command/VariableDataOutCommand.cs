/*
 * Sends a payload supplied by the caller unchanged, marked one-way, while the response is still
 * set to carry an error code.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class VariableDataOutCommand : WirelessCommand
  {
    public VariableDataOutCommand(byte[] payload) : base(CommandCode.VariableData, true, true)
    {
      Request.Data = payload;
    }
  }
}
