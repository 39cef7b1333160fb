namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Profibus
{
    internal interface IProfibusObject : IObjectBase<IProfibusInstance>
    {
    }
}
