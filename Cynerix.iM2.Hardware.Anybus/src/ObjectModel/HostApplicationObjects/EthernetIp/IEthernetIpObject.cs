namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.EthernetIp
{
    internal interface IEthernetIpObject : IObjectBase<IEthernetIpInstance>
    {
    }
}
