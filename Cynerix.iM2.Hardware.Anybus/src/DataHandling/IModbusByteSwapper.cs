using System.Collections.Generic;

namespace Cynerix.iM2.Hardware.Anybus.DataHandling
{
    /// <summary>
    /// This class provides some endian swapping methods in order to swap the ProcessData bytes
    /// </summary>
    public interface IModbusByteSwapper
    {
        /// <summary>
        /// Returns a new array with the byte order of the process data swapped.
        /// </summary>
        byte[] SwapBytes(IEnumerable<byte> originalData);
    }
}
