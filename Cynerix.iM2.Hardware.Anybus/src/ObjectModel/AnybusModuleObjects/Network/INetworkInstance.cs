/*
 * Declares the requests to the network object instance. The getters return parser wrappers typed
 * by the value they read, and two calls map an adi into the write area or the read area.
 */
using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network
{
    /// <summary>
    /// Provides access to the instance of the network object.
    /// </summary>
    internal interface INetworkInstance : IInstanceBase
    {
        ObjectMessageDataParserWrapper<ushort> GetWriteProcessDataSize();

        ObjectMessageDataParserWrapper<ushort> GetReadProcessDataSize();

        ObjectMessageDataParserWrapper<byte> GetExceptionInformation();

        /// <summary>
        /// amount is a byte, so it ranges from 0 to 255.
        /// </summary>
        ObjectMessage MapAdiWriteArea(ushort adi, byte amount, ushort order);

        ObjectMessage MapAdiReadArea(ushort adi, byte amount, ushort order);

        ObjectMessageDataParserWrapper<UniqueModuleIdentifier> GetNetworkType();
    }
}
