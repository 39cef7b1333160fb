namespace Cynerix.iM2.Hardware.Anybus.DataHandling
{
    /// <summary>
    /// A one-byte block check over the given data.
    /// </summary>
    public interface IBcc 
    {
        /// <summary>
        /// Method to calculate the crc
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        byte Calculate(byte[] data);
    }
}
