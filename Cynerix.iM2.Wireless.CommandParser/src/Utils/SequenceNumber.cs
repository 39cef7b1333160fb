/*
 * Holds the sequence byte sent with a request and the one read back. Response stays 0 until code
 * in the same assembly assigns it.
 */
using System;

namespace Cynerix.iM2.Wireless.CommandParser.Utils
{
  public class SequenceNumber
  {
    public SequenceNumber(byte sequenceNumber)
    {
      Request = sequenceNumber;
    }

    public Byte Request { get; private set; }

    public Byte Response { get; internal set; }
  }
}
