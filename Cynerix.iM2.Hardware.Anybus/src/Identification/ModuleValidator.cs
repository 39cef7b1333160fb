/*
 * Checks that the active configuration matches the protocol the connected module reports, and
 * throws when they disagree. Each known protocol maps to exactly one configuration class. The
 * check compares exact runtime types, so a subclass of the required configuration is also
 * rejected. An unknown protocol throws NotSupportedException rather than
 * InvalidOperationException.
 */
using System;
using System.Text;
using Cynerix.iM2.Hardware.Anybus.Configurations;

namespace Cynerix.iM2.Hardware.Anybus.Identification
{
    internal class ModuleValidator : IModuleValidator
    {
        public void Validate(ConnectedModule connectedModule, IAnybusModuleConfiguration activeConfiguration)
        {
            switch (connectedModule.ProtocolType)
            {
                case ProtocolType.Profibus:
                    ThrowExceptionIfMismatch<ProfibusConfiguration>(connectedModule, activeConfiguration);
                    break;
                case ProtocolType.ProfinetIo:
                    ThrowExceptionIfMismatch<ProfinetIoConfiguration>(connectedModule, activeConfiguration);
                    break;
                case ProtocolType.EthernetIp:
                    ThrowExceptionIfMismatch<EthernetIpConfiguration>(connectedModule, activeConfiguration);
                    break;
                case ProtocolType.ModbusRtu:
                    ThrowExceptionIfMismatch<ModbusRtuConfiguration>(connectedModule, activeConfiguration);
                    break;
                case ProtocolType.ModbusTcp:
                    ThrowExceptionIfMismatch<ModbusTcpConfiguration>(connectedModule, activeConfiguration);
                    break;
                // ProtocolType.Unknown, returned by ProtocolIdentifier for unrecognised
                // identifiers, ends up here.
                default:
                    throw new NotSupportedException($"{connectedModule} cannot be validated.");
            }
        }

        private void ThrowExceptionIfMismatch<TRequiredConfiguration>(ConnectedModule connectedModule, IAnybusModuleConfiguration activeConfiguration)
        {
            // The comparison is on exact runtime type, so a class derived from
            // TRequiredConfiguration does not match. A null configuration fails at GetType.
            if (activeConfiguration.GetType() != typeof(TRequiredConfiguration))
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("Wrong module is connected for provided config.");
                builder.AppendLine($"Provided config-> {activeConfiguration}");
                // The message ends with ConnectedModule.ToString, which lists protocol, type, hex
                // ID, serial number, firmware and port info.
                builder.Append(connectedModule);
                throw new InvalidOperationException(builder.ToString());
            }
        }
    }
}
