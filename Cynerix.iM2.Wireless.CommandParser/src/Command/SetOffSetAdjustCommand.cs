/*
 * Sends the channel offsets as the bytes Offset.ToByteArray produces for the whole list.
 */
using System.Collections.Generic;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SetOffSetAdjustCommand : WirelessCommand
  {
    public SetOffSetAdjustCommand(List<Offset> offsets) : base(CommandCode.SetOffsetAdjust)
    {
      Request.Data = Offset.ToByteArray(offsets);
    }
  }
}
