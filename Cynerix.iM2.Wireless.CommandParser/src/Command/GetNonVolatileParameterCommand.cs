/*
 * Requests the stored non-volatile parameters without setting any request data. A
 * NonVolatileParameter is built from the reply bytes.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;
namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class GetNonVolatileParameterCommand : WirelessCommand, IParser<NonVolatileParameter>
  {
    public GetNonVolatileParameterCommand() : base(CommandCode.GetNonVolatileParameter) {}

    public NonVolatileParameter Parse()
    {
      return new NonVolatileParameter(Response.Data);
    }
  }
}
