namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The averaged RSSI of a wireless scoreboard.
    /// </summary>
    public class MlgOperationArgumentWirelessScoreboardRssiUpdate : MlgOperationArgumentBase
    {
        public string ConnectionIdentifier { get; set; }

        public double RssiPercentage { get; set; }
    }
}
