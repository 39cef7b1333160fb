namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// True while the update is running.
    /// </summary>
    public class MlgOperationArgumentWirelessFirmwareUpdate : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// True if the process is running and False if the process is stopped.
        /// </summary>
        public bool State { get; set; }
    }
}
