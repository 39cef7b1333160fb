namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network
{
    internal interface INetworkObject : IObjectBase<INetworkInstance>
    {
    }
}
