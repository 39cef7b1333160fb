namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.ApplicationData
{
    internal interface IApplicationDataObject : IObjectBase<IInstanceBase>
    {
    }
}
