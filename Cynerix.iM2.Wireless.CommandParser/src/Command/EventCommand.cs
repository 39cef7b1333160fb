/*
 * Parses the device's spontaneous event message into an OccurredEvent. The command is built
 * without an error-code flag, and the whole inherited Data is passed on.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class EventCommand : SpontaneousCommand, IParser<OccurredEvent>
  {
    public EventCommand() : base(SpontaneousCommandCode.Event, false) { }

    public OccurredEvent Parse()
    {
      return new OccurredEvent(Data);
    }
  }
}
