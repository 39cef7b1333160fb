namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkEthernet
{
    internal interface INetworkEthernetObject : IObjectBase<INetworkEthernetInstance>
    {
    }
}
