/*
 * Joins the bytes of each burnout setting, in argument order, into one payload. A null entry adds
 * no bytes rather than a placeholder, so later entries move forward.
 */
using System.Linq;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SetBurnoutCommand : WirelessCommand
  {
    public SetBurnoutCommand(params Burnout[] burnouts) : base(CommandCode.SetBurnout)
    {
      Request.Data = ByteArray.Create((from b in burnouts select b == null ? new byte[0] : b.GetBytes()).ToArray());
    }
  }
}
