/*
 * Picks the module strategy matching the runtime type of the configuration, checked in a fixed
 * order. It passes along the connected module so the strategy can choose its own sub-strategy. A
 * configuration of any other type is rejected.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Identification;
using Cynerix.iM2.Hardware.Anybus.Structural.Profibus;

namespace Cynerix.iM2.Hardware.Anybus.Structural
{
    using EthernetIp;
    using ModbusRtu;
    using ModbusTcp;
    using ProfinetIo;

    internal class StrategyFactory : IStrategyFactory
    {
        public IModuleStrategy Create(IAnybusModuleConfiguration currentConfiguration, ConnectedModule connectedModule)
        {
            // Checks run top to bottom, and the first match wins; this order only matters if one
            // configuration type derives from another.
            if (currentConfiguration is ProfibusConfiguration)
            {
                return new ProfibusStrategy((ProfibusConfiguration) currentConfiguration, connectedModule);
            }

            if (currentConfiguration is EthernetIpConfiguration ipConfig)
            {
                return new EthernetIpStrategy(ipConfig, connectedModule);
            }

            if (currentConfiguration is ModbusRtuConfiguration serialConfig)
            {
                return new ModbusRtuStrategy(serialConfig, connectedModule);
            }

            if (currentConfiguration is ModbusTcpConfiguration)
            {
                return new ModbusTcpStrategy((ModbusTcpConfiguration) currentConfiguration, connectedModule);
            }

            if (currentConfiguration is ProfinetIoConfiguration)
            {
                return new ProfinetIoStrategy((ProfinetIoConfiguration) currentConfiguration, connectedModule);
            }

            // A null configuration fails every type test and reaches this line, where calling
            // GetType on it throws NullReferenceException instead.
            throw new NotSupportedException($"{currentConfiguration.GetType().Name} is not supported by the {GetType().Name}.");
        }
    }
}
