namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Modbus
{
    internal interface IModbusObject : IObjectBase<IModbusInstance>
    {
    }
}
