namespace Cynerix.iM2.Level2.PhysicalLayer.Beckhoff
{
    /// <summary>
    /// Register bus on a Modbus TCP fieldbus behind the TwinCAT PLC.
    /// </summary>
    public class AdsModbusTcp : AdsBusBase
    {
        public AdsModbusTcp(int capacity, bool swapLoByteHighByte, int adsPort, long indexGroup, long offset, string outputVar, string inputVar)
            : base(capacity, swapLoByteHighByte, adsPort, indexGroup, offset, outputVar, inputVar)
        {
        }
    }
}
