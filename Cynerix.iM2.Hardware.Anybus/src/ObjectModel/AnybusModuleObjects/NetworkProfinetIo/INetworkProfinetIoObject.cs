namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkProfinetIo
{
    internal interface INetworkProfinetIoObject : IObjectBase<INetworkProfinetIoInstance>
    {
    }

    internal interface INetworkProfinetIoInstance : IInstanceBase
    {
    }
}
