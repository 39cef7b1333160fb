namespace Cynerix.MultilabGlobal.Service.General.Aspects.Interception
{
    /// <summary>
    /// Flags that determine the behavior of MLG interceptors<br/>
    /// </summary>
    [System.FlagsAttribute]
    [System.Runtime.InteropServices.ComVisibleAttribute( true )]
    [System.SerializableAttribute]
    [System.CLSCompliant( false )]
    public enum InterceptionOptions : uint
    {
        /// <summary>
        /// Option that causes interceptors to handle WCF exceptions by logging them
        /// </summary>
        WcfExceptionLogging = 1,
        /// <summary>
        /// Option that causes interceptors to handle WCF exceptions in a way that 
        /// thin client implementations can benefit from
        /// </summary>
        WcfThinClientExceptionHandling = 2,
        /// <summary>
        /// Values are powers of two so options combine. For example, 1 | 4 = 5 enables exception
        /// and duration logging.
        /// </summary>
        WcfOperationDurationLogging = 4
    }
}
