/*
 * Parses a spontaneous multi-sample message by passing the whole received payload to the Samples
 * constructor. The command is created without an error-code flag.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SamplesCommand : SpontaneousCommand, IParser<Samples>
  {
    public SamplesCommand() : base(SpontaneousCommandCode.Samples, false) { }

    public Samples Parse()
    {
      return new Samples(this.Data);
    }
  }
}
