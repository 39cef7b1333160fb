/*
 * Helpers for building request payloads: joining byte segments, serializing a list of
 * IBitConverter values, and wrapping one byte as an array.
 */
using System.Collections.Generic;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;
namespace Cynerix.iM2.Wireless.CommandParser.Utils
{
  internal static class ByteArray
  {
    /// <summary>
    /// Works in two passes: it first sums the lengths, then copies each segment at its running
    /// offset. For example, [1,2] and [3] give [1,2,3], no segments give an empty array, and a null
    /// segment throws.
    /// </summary>
    public static byte[] Create(params byte[][] bytes)
    {
      int length = 0;

      foreach (byte[] b in bytes)
      {
        length += b.Length;
      }

      byte[] result = new byte[length];

      int offset = 0;
      foreach (byte[] b in bytes)
      {
        System.Buffer.BlockCopy(b, 0, result, offset, b.Length);
        offset += b.Length;
      }

      return result;
    }

    /// <summary>
    /// Serializes each value with GetBytes and joins the results in list order, reusing the segment
    /// overload above.
    /// </summary>
    public static byte[] Create<T>(List<T> values) where T:IBitConverter
    {
      byte[][] bytes = new byte[values.Count][];
      for (int i = 0; i < values.Count; i++)
      {
        bytes[i] = values[i].GetBytes();
      }
      return ByteArray.Create(bytes);
    }
    
    public static byte[] ToArray(this byte b)
    {
      return new []{b};
    }
  }
}
