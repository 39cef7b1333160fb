namespace Cynerix.iM2.Level2.PhysicalLayer.Beckhoff
{
    /// <summary>
    /// Register bus on a PROFIBUS fieldbus behind the TwinCAT PLC.
    /// </summary>
    public class AdsProfibus : AdsBusBase
    {
        public AdsProfibus(int capacity, bool swapLoByteHighByte, int adsPort, long indexGroup, long offset, string outputVar, string inputVar)
            : base(capacity, swapLoByteHighByte, adsPort, indexGroup, offset, outputVar, inputVar)
        {
        }
    }
}
