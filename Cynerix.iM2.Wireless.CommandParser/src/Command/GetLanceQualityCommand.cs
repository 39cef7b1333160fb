/*
 * Asks about the lance on the given primary channel, sent as a single byte. The reply bytes are
 * handed to LanceQuality for decoding.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class GetLanceQualityCommand : WirelessCommand, IParser<LanceQuality>
  {
    public GetLanceQualityCommand(byte primaryChannelNumber) : base(CommandCode.GetLanceQuality)
    {
      this.Request.Data = new byte[]{primaryChannelNumber};
    }

    public LanceQuality Parse()
    {
      return new LanceQuality(Response.Data);
    }
  }
}
