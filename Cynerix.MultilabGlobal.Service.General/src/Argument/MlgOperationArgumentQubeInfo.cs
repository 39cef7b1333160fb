namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Connection, battery and RSSI of the wireless lance module of a place (NaN when unknown).
    /// </summary>
    public class MlgOperationArgumentQubeInfo : MlgOperationArgumentPlaceBase
    {
        public bool Connected { get; set; }

        public double BatteryPercentage { get; set; }

        public double RssiPercentage { get; set; }

        public string Location { get; set; }
    }
}
