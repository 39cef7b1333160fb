namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Result is the raw firmware value and must be checked against UnsuportedModule before it is
    /// used.
    /// </summary>
    public class MlgOperationArgumentWirelessLanceCheck : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Gets or sets the number of the channel to check
        /// </summary>
        public byte PrimaryChannelNumber { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether True if the process is running and False if the process is stopped.
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Gets the raw cal value of the result, it directly maps the FW value
        /// The Service will process the data.
        /// </summary> 
        public ushort Result { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the result is invalid because of an unsupported module
        /// </summary>
        public bool UnsuportedModule { get; set; }
    }
}
