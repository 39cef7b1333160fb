/*
 * Sends a volatile parameter, using the bytes the VolatileParameter produces as the whole payload.
 * No reply parser is defined.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Argument;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SetVolatileParameterCommand : WirelessCommand
  {
    public SetVolatileParameterCommand(VolatileParameter parameter) : base(CommandCode.SetVolatileParameter)
    {
      Request.Data = parameter.GetBytes();
    }
  }
}
