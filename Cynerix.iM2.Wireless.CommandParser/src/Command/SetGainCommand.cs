/*
 * Sends gain settings by joining each Gain's GetBytes output in argument order. Passing no gains
 * gives an empty payload.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Utils;
using System.Linq;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SetGainCommand : WirelessCommand
  {
    public SetGainCommand(params Gain[] gains) : base(CommandCode.SetGain)
    {
      Request.Data = ByteArray.Create(gains.ToList());
    }
  }
}
