/*
 * Represents messages the device sends without a request and maps each spontaneous code to the
 * command subclass that parses it. The caller picks a subclass with GetSpontaneousCommand, sets
 * ReceivedData, and then calls that subclass's Parse, which reads the inherited Data.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command.Base
{
  public class SpontaneousCommand : ResponseCommand
  {
    /// <summary>
    /// The cast keeps the numeric value of the spontaneous code when it becomes a shared
    /// CommandCode.
    /// </summary>
    internal SpontaneousCommand(SpontaneousCommandCode responseCommandCode, bool hasErrorCode = true) 
      : base((CommandCode) responseCommandCode, hasErrorCode)
    {}

    public static SpontaneousCommand GetSpontaneousCommand(SpontaneousCommandCode responseCommandCode)
    {
      SpontaneousCommand command = null;
      switch (responseCommandCode)
      {
        case SpontaneousCommandCode.Status:
          command = new StatusCommand();
          break;
        case SpontaneousCommandCode.Sample:
          command = new SampleCommand();
          break;
        case SpontaneousCommandCode.Samples:
          command = new SamplesCommand();
          break;
        case SpontaneousCommandCode.Event:
          command = new EventCommand();
          break;
        case SpontaneousCommandCode.VariableData:
          command = new VariableDataInCommand();
          break;
      }
      // A code with no matching case returns null, so callers must check the result before using
      // it.
      return command;
    }

    public byte[] ReceivedData
    {
      set
      {
        base.ReceivedData = value;
      }
    }
  }
}
