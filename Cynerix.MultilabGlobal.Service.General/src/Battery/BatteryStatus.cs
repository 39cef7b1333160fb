namespace Cynerix.MultilabGlobal.Service.General.Battery
{
    /// <summary>
    /// Represents a battery status instance
    /// </summary>
    public class BatteryStatus
    {
        #region public properties

        /// <summary>
        /// State of charge (10..100)
        /// </summary>
        public double StateOfCharge { get; set; }

        /// <summary>
        /// Time to empty in minutes
        /// </summary>
        public double TimeToEmpty { get; set; }

        #endregion
    }
}
