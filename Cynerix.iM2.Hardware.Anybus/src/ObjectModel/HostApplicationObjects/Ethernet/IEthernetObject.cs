namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Ethernet
{
    internal interface IEthernetObject : IObjectBase<IEthernetInstance>
    {
    }
}
