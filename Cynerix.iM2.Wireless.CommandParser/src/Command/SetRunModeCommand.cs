/*
 * Sends the run mode as a single byte, with extra bytes added only for debug mode.
 */
using System.Linq;
using System.Text;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SetRunModeCommand : WirelessCommand
  {
    public SetRunModeCommand(RunMode mode) : base(CommandCode.SetRunMode)
    {
      Request.Data = ByteArray.ToArray((byte) mode);
      // Only debug mode appends the five UTF-8 bytes of DEBUG after the mode byte, which makes a
      // six-byte payload.
      if (mode == RunMode.Debug)
      {
        Request.Data = ByteArray.Create(Request.Data, Encoding.UTF8.GetBytes("DEBUG"));
      }
    }
  }
}
