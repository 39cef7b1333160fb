using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Configurations
{
    /// <summary>
    /// What the driver factory needs: the serial port of the module, the fieldbus settings and
    /// the logger (the 019 logger unless another is given).
    /// </summary>
    public class AnybusConfiguration
    {
        public string PortName { get; set; }

        public IAnybusModuleConfiguration ModuleConfiguration { get; set; }

        public IAnybusLogger Logger { get; set; } = new DefaultAnybusLogger();
    }
}
