using Cynerix.iM2.Hardware.Anybus.Modules.ModbusTcp.M40;

namespace Cynerix.iM2.Hardware.Anybus.Modules.ModbusTcp
{
    /// <summary>
    /// Creates its M40 module once; the property always returns that same instance.
    /// </summary>
    internal class ModbusTcpModule : IModbusTcpModule
    {
        public ModbusTcpModule()
        {
            M40 = new global::Cynerix.iM2.Hardware.Anybus.Modules.ModbusTcp.M40.ModbusTcpM40Module();
        }

        public IModbusTcpM40Module M40 { get; }
    }
}
