/*
 * Hands out one-byte sequence numbers, starting at 1 for a new generator.
 */
namespace Cynerix.iM2.Wireless.CommandParser
{
  public class SequenceGenerator
  {
    private byte _sequence;

    public SequenceGenerator()
    {
      _sequence = 0;
    }

    public byte Generate()
    {
      // In the default unchecked context the byte wraps from 255 to 0, so every 256th number is 0.
      _sequence++;

      return _sequence;
    }
  }
}
