/*
 * Requests the current output state without setting any request data, and builds an Output from
 * the reply bytes.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class GetOutputCommand : WirelessCommand, IParser<Output>
  {
    public GetOutputCommand() : base(CommandCode.GetOutput)
    {}

    public Output Parse()
    {
      return new Output(Response.Data);
    }
  }
}
