/*
 * Receives spontaneous variable-length data and returns its payload bytes.
 */
using System.Linq;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class VariableDataInCommand : SpontaneousCommand, IParser<byte[]>
  {
    public VariableDataInCommand() : base(SpontaneousCommandCode.VariableData, false) { }

    public byte[] Parse()
    {
      // Drops the first payload byte and returns the rest. A one-byte or empty payload gives an
      // empty array.
      return this.Data.Skip(1).ToArray();
    }
  }
}
