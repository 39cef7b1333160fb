/*
 * Holds process data with a reported length and takes in newly received bytes.
 */
namespace Cynerix.iM2.Hardware.Anybus.DataHandling
{
    internal interface IProcessDataContainer
    {
        ushort Length { get; }
        void HandleNewData(byte[] newData);
    }
}
