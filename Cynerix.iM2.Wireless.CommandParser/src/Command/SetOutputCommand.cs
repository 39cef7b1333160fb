/*
 * Sets the outputs using the bytes the Output value produces. GetOutputCommand parses replies into
 * the same type.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SetOutputCommand : WirelessCommand
  {
    public SetOutputCommand(Output output) : base(CommandCode.SetOutput)
    {
      Request.Data = output.GetBytes();
    }
  }
}
