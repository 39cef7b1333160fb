/*
 * Holds a fixed-length process data buffer. It accepts new data only when the length matches and
 * the contents differ, and then raises DataReceived. GetData returns a copy.
 */
using System;
using System.Linq;

namespace Cynerix.iM2.Hardware.Anybus.DataHandling
{
  internal class ProcessDataContainer : IProcessDataContainer
  {
    public ProcessDataContainer(ushort length)
    {
      Length = length;
      _data = new byte[Length];
    }

    public event Action<byte[]> DataReceived;
    public ushort Length { get; }

    public byte[] GetData()
    {
      byte[] copyData = new byte[Length];
      Buffer.BlockCopy(_data, 0, copyData, 0, Length);
      return copyData;
    }

    public void HandleNewData(byte[] newData)
    {
      // Data of any other length is ignored without an error.
      if (newData.Length != Length)
      {
        return;
      }

      if(_data.SequenceEqual(newData))
      {
        return;
      }

      Buffer.BlockCopy(newData, 0, _data, 0, Length);
      // Handlers get the internal buffer itself, not a copy as GetData returns.
      DataReceived?.Invoke(_data);
    }

    private readonly byte[] _data;
  }
}
