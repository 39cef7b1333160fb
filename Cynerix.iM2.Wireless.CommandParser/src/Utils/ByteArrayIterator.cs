/*
 * Reads consecutive slices from a byte array, moving a cursor forward by each requested count.
 * Reset moves the cursor back to the start.
 */
using System;

namespace Cynerix.iM2.Wireless.CommandParser.Utils
{
  class ByteArrayIterator
  {
    private byte[] _data;
    private int _index;

    public ByteArrayIterator(byte[] data)
    {
      _data = data;
      Reset();
    }

    public byte[] NextItem(int count)
    {
      byte[] result = null;

      // A request that would run past the end throws before anything is read. For example, with 10
      // bytes and the cursor at 8, NextItem(3) throws.
      if (count + _index > _data.Length)
      {
        throw new ArgumentOutOfRangeException();
      }

      // At the end of the data only a zero count gets past the bounds check, and it returns null
      // rather than an empty array.
      if (!IsDone())
      {
        result = new byte[count];
        System.Buffer.BlockCopy(_data, _index, result, 0, count);
        _index += count;
      }

      return result;
    }

    public bool IsDone()
    {
      return _index >= _data.Length;
    }

    public void Reset()
    {
      _index = 0;
    }
  }
}
