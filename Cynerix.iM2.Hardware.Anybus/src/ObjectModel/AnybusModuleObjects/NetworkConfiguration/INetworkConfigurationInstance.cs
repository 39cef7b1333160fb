using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkConfiguration
{
    /// <summary>
    /// Provides access to an instance of the network configuration object.
    /// </summary>
    internal interface INetworkConfigurationInstance : IInstanceBase
    {
        /// <summary>
        /// Values are raw byte arrays, so each caller converts them according to the meaning of the
        /// instance.
        /// </summary>
        ObjectMessageDataParserWrapper<byte[]> GetValue();

        IObjectMessage SetValue(byte[] value);
    }
}
