namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    /// <summary>
    /// ADS ports of the instrument's TwinCAT runtime.
    /// </summary>
    public enum AdsPort
    {
        /// <summary>The I/O task with the process image ("Internal Automation" inputs and outputs).</summary>
        TCProcessImage = 301,

        /// <summary>The PLC program with the MLG variables (.IN_*/.OUT_*).</summary>
        MLGVariables = 801
    }
}
