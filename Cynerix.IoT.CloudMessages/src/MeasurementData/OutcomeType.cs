namespace Cynerix.IoT.CloudMessages.MeasurementData {
    /// <summary>
    /// Did the test pass or fail?
    /// </summary>
    public enum OutcomeType {
        /// <summary>
        /// Test passed with the given confidence.
        /// </summary>
        Success,
        /// <summary>
        /// Test failed with the given confidence.
        /// </summary>
        Failed,
        /// <summary>
        /// Results are coming, check with API later.
        /// </summary>
        Pending,
    }
}
