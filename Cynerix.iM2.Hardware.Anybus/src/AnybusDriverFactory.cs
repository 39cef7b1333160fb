/*
 * Builds a new driver for each Create call from the configuration's port name, module settings and
 * logger.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;

namespace Cynerix.iM2.Hardware.Anybus
{
    public class AnybusDriverFactory : IAnybusDriverFactory
    {
        public IAnybusDriver Create(AnybusConfiguration configuration)
        {
            return new AnybusDriver(configuration.PortName, configuration.ModuleConfiguration, configuration.Logger);
        }
    }
}
