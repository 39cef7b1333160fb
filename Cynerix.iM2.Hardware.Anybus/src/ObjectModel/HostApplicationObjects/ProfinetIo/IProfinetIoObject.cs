namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.ProfinetIo
{
    internal interface IProfinetIoObject : IObjectBase<IProfinetIoInstance>
    {
    }

    internal interface IProfinetIoInstance : IInstanceBase
    {
    }
}
