/*
 * Requests offset adjustments for the listed channels, one byte per channel. The reply is decoded
 * into a list through Offset.ToOffSetList.
 */
using System.Collections.Generic;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class GetOffSetAdjustCommand : WirelessCommand, IParser<List<Offset>>
  {
    public GetOffSetAdjustCommand(params byte[] channels) : base (CommandCode.GetOffsetAdjust)
    {
      // The channels array goes in as one segment, so the payload is a copy of it. Passing no
      // channels gives an empty payload.
      Request.Data = ByteArray.Create(channels);
    }

    public List<Offset> Parse()
    {
      return Offset.ToOffSetList(Response.Data);
    }
  }
}
