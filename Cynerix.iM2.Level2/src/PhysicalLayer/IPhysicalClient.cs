using Cynerix.iM2.Level2.Entities;
using System;
using System.ServiceModel;

namespace Cynerix.iM2.Level2.PhysicalLayer
{
    /// <summary>
    /// Provides methods used in the physical layer internally.
    /// </summary>
    [ServiceContract]
    public interface IPhysicalClient : IDisposable
    {
        /// <summary>
        /// Configures this physical interface
        /// </summary>
        /// <param name="configuration">Configuration to use</param>
        void UpdateConfiguration (PhysicalConfiguration configuration);

        /// <summary>
        /// Sends data through this physical interface.
        /// </summary>
        /// <param name="data">Data to use.</param>
        [OperationContract(IsOneWay = true)]
        void Write(byte[] data);

        /// <summary>
        /// Releases the connection and any resources held by this physical interface.
        /// </summary>
        void CloseAndCleanUp();
    }
}
