/*
 * Sends the user id as two bytes in the machine's byte order.
 */
using System;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SetUserIdCommand : WirelessCommand
  {
    public SetUserIdCommand(UInt16 id) : base(CommandCode.SetUserId)
    {
      Request.Data = BitConverter.GetBytes(id);
    }
  }
}
