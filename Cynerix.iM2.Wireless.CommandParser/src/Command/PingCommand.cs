/*
 * Sends a text encoded as UTF-8 and decodes the reply bytes back to a string with UTF-8. It uses 3
 * retries instead of the default 10.
 */
using System.Text;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class PingCommand : WirelessCommand, IParser<string>
  {
    public PingCommand(string data) : base(CommandCode.Ping)
    {
      Request.Data = Encoding.UTF8.GetBytes(data);
    }

    public string Parse()
    {
      return new UTF8Encoding().GetString(Response.Data);
    }

    public override byte NumberOfRetries
    {
      get
      {
        return 3;
      }
    }
  }
}
