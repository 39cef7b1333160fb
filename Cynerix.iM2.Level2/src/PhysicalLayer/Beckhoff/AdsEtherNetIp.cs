namespace Cynerix.iM2.Level2.PhysicalLayer.Beckhoff
{
    /// <summary>
    /// Register bus on a EtherNet/IP fieldbus behind the TwinCAT PLC.
    /// </summary>
    public class AdsEtherNetIp : AdsBusBase
    {
        public AdsEtherNetIp(int capacity, bool swapLoByteHighByte, int adsPort, long indexGroup, long offset, string outputVar, string inputVar)
            : base(capacity, swapLoByteHighByte, adsPort, indexGroup, offset, outputVar, inputVar)
        {
        }
    }
}
