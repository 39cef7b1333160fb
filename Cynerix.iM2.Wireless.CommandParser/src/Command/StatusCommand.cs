/*
 * Parses the device's spontaneous status message by building a Status from the received payload.
 * The command is created without an error-code flag.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class StatusCommand : SpontaneousCommand, IParser<Status>
  {
    public StatusCommand() : base(SpontaneousCommandCode.Status, false) { }
    
    public Status Parse()
    {
      return new Status(Data);
    }
  }
}
