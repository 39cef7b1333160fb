/*
 * Sends a 9-byte payload. It is an enable byte (1 or 0) followed by two 32-bit signed thresholds,
 * for channel 0 and then channel 1, in the machine's byte order.
 */
using System;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SetDDLCommand : WirelessCommand
  {
    public SetDDLCommand(bool enable, Int32 thresholdCh0, Int32 thresholdCh1) : base(CommandCode.SetDDL)
    {
      Request.Data = ByteArray.Create(new byte[] {enable ? (byte)1 : (byte)0}, BitConverter.GetBytes(thresholdCh0), BitConverter.GetBytes(thresholdCh1));
    }
  }
}
