/*
 * Writes non-volatile parameters using the bytes the NonVolatileParameter produces. The matching
 * get command parses its reply into the same type.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Argument;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SetNonVolatileParameterCommand : WirelessCommand
  {
    public SetNonVolatileParameterCommand(NonVolatileParameter nvp) : base(CommandCode.SetNonVolatileParameter)
    {
      Request.Data = nvp.GetBytes();
    }
  }
}
