/*
 * Parses a spontaneous single-sample message into Samples. The result holds that one Sample and an
 * empty high-frequency array, so it has the same type as the multi-sample result.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class SampleCommand : SpontaneousCommand, IParser<Samples>
  { 
    public SampleCommand() : base(SpontaneousCommandCode.Sample, false) { }
    
    public Samples Parse()
    {
      Sample sample = new Sample(Data);
      return new Samples { Sample = sample, SamplesHighFrequency = new Sample[0] };
    }
  }
}
