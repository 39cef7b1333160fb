namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The flag is the only payload.
    /// </summary>
    public class MlgOperationArgumentCjcTemp : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// True if the CJC shall be updated
        /// </summary>
        public bool UpdateInApplication { get; set; }
    }
}
