namespace Cynerix.MultilabGlobal.Service.Service.GlobalErrorHandling
{
    #region Using Directives

    using System;

    using Cynerix.MultilabGlobal.Service.General.Fault;

    #endregion

    /// <summary>
    ///     The service fault converter.
    /// </summary>
    public class ServiceFaultConverter : IExceptionToFaultConverter
    {
        #region Public Methods and Operators

        /// <summary>
        /// The convert exception to fault detail.
        /// </summary>
        /// <param name="error">
        /// The error.
        /// </param>
        public IFaultDetail ConvertExceptionToFaultDetail(Exception error)
        {
            // A "FaultType" entry in the exception's Data must hold a ServiceFaultType, or the
            // cast throws; without the entry the fault type is UnhandledException.
            return new ServiceFault(
                "The service was not able to process the request: " + error.Message, 
                error.Data != null && error.Data.Contains("FaultType")
                    ? (ServiceFaultType)error.Data["FaultType"]
                    : ServiceFaultType.UnhandledException);
        }

        #endregion
    }
}
