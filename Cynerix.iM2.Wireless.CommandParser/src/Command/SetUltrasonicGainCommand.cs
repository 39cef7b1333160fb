/*
 * Sends a three-byte payload: the Memory value, the ultrasonic gain value, and 1 or 0 for the
 * short pole flag.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SetUltrasonicGainCommand : WirelessCommand
  {
    public SetUltrasonicGainCommand(Memory memory, UsGain gain, bool shortPole) : base(CommandCode.SetUltrasonicGain)
    {
      this.Request.Data = new byte[]{(byte) memory, (byte) gain, (byte)(shortPole ? 1 : 0)};
    }
  }
}
