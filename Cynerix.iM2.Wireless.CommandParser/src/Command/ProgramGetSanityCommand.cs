/*
 * Builds a command with an empty request payload, whose expected reply uses the next command code.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  /// <summary>
  /// The request payload is empty.
  /// </summary>
  public class ProgramGetSanityCommand : WirelessCommand
  {
    /// <summary>
    /// The base defaults apply, so the reply carries an error code and the command waits for that
    /// reply.
    /// </summary>
    public ProgramGetSanityCommand() : base(CommandCode.ProgramGetSanity)
    {
      this.Request.Data = new byte[0];
    }
  }
}
