namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Carries the place and the two detection thresholds for starting DDL; no range check is made
    /// here.
    /// </summary>
    public class MlgOperationArgumentStartDDL : MlgOperationArgumentBase
    {
        /// <summary>
        /// Gets or sets the place to start the DDL for (Placed1, Place2)
        /// </summary>
        // the start DDL method called from external is available only for stepping
        public Place.Places Place { get; set; }

        /// <summary>
        /// Gets or sets the slag threshold
        /// </summary>
        public double SlagDetectThreshold { get; set; }

        /// <summary>
        /// Gets or sets the steel threshold
        /// </summary>
        public double SteelDetectThreshold { get; set; }
    }
}
