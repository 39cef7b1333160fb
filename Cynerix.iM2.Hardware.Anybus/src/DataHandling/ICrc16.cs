namespace Cynerix.iM2.Hardware.Anybus.DataHandling
{
    /// <summary>
    /// A 16-bit CRC over the given data.
    /// </summary>
    public interface ICrc16
    {
        /// <summary>
        /// method to calculate the 16-bit crc
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        ushort Calculate(byte[] data);
    }
}
