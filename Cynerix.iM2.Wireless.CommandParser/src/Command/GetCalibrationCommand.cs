/*
 * Requests calibration data for one channel and gain setting, sending the two values as two bytes.
 * The reply is turned into CalibrationData.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class GetCalibrationCommand : WirelessCommand, IParser<CalibrationData>
  {
    /// <summary>
    /// The channel and gain are kept so that Parse can pass them to CalibrationData together with
    /// the reply bytes.
    /// </summary>
    private byte _channel;
    private GainValue _gain;

    public GetCalibrationCommand(byte channel, GainValue gain) : base(CommandCode.GetCalibrationData)
    {
      _channel = channel;
      _gain = gain;
      this.Request.Data = new byte[] { channel, (byte)gain };
    }

    public CalibrationData Parse()
    {
      return new CalibrationData(_channel, _gain, this.Response.Data);
    }
  }
}
