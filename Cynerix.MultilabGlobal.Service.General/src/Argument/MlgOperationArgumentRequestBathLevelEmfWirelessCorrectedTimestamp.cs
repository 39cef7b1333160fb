namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Asks for a wireless module timestamp translated to local time; Identifier tags the answer.
    /// </summary>
    public class MlgOperationArgumentRequestBathLevelEmfWirelessCorrectedTimestamp : MlgOperationArgumentPlaceBase
    {
        public string Identifier { get; set; }

        public long PostCalcSampleTimestamp { get; set; }
    }
}
