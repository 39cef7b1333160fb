/*
 * Builds a Sample step by step by serializing a header and per-channel readings into one byte
 * array. Call Initialize, then AddChannelData once per channel, then GetSample. Channel data
 * builds up and is never cleared, so a reused builder keeps earlier channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.iM2.Wireless.CommandParser.Argument;

namespace Cynerix.iM2.Wireless.CommandParser.Utils
{
  public class SampleBuilder
  {
    private Int32 _timestamp;
    private Int32 _cjTemp;
    private readonly List<byte[]> _channelBytes = new List<byte[]>();
    private int _nrOfChannels;

    public SampleBuilder Initialize(Int32 timestamp, Int32 cjTemp)
    {
      _timestamp = timestamp;
      _cjTemp = cjTemp;
      return this;
    }

    public SampleBuilder AddChannelData(Int32 voltage, SettingFlags settingFlags)
    {
      // Each channel takes 6 bytes: a 4-byte voltage, then the flags narrowed to 16 bits.
      // Convert.ToInt16 throws if the flags value is outside the Int16 range.
      _channelBytes.Add(BitConverter.GetBytes(voltage).Concat(BitConverter.GetBytes(Convert.ToInt16(settingFlags))).ToArray());
      _nrOfChannels++;
      return this;
    }

    public Sample GetSample()
    {
      // The layout is a 4-byte timestamp, 2-byte cjTemp, 1-byte channel count, then the channel
      // blocks, so two channels give 4+2+1+12 = 19 bytes. cjTemp outside the Int16 range, or more
      // than 255 channels, throws an OverflowException.
      return new Sample(BitConverter.GetBytes(_timestamp).Concat(BitConverter.GetBytes(Convert.ToInt16(_cjTemp))).Concat(new []{Convert.ToByte(_nrOfChannels)}).Concat(_channelBytes.SelectMany(b => { return b; })).ToArray());
    }
  }
}
