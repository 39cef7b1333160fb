/*
 * Sends a measurement status value to the device as a single byte. No parser is defined, so only
 * the base response handling applies.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class MeasurementStatusCommand : WirelessCommand
  {
    public MeasurementStatusCommand(MeasurementStatus status)
      : base(CommandCode.MeasurementStatus)
    {
      Request.Data = ByteArray.ToArray((byte)status);
    }
  }
}
