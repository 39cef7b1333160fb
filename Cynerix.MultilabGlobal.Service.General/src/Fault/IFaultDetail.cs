namespace Cynerix.MultilabGlobal.Service.General.Fault
{
    /// <summary>
    /// Both members are settable, so a converter can fill them after creation.
    /// </summary>
    public interface IFaultDetail
    {
        /// <summary>
        /// Description of fault reason
        /// </summary>
        string FaultReasonDescription { get; set; }

        /// <summary>
        /// Name of fault
        /// </summary>
        string FaultSubCodeName { get; set; }
    }
}
