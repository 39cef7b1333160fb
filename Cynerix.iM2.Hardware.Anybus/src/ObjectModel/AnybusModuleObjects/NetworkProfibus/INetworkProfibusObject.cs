namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkProfibus
{
    internal interface INetworkProfibusObject : IObjectBase<INetworkProfibusInstance>
    {
    }

    internal interface INetworkProfibusInstance : IInstanceBase
    {
    }
}
