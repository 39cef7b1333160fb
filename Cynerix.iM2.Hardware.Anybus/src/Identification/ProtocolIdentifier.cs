/*
 * Maps a module's network identifier to its protocol family, grouping the single-port and two-port
 * variants of each protocol. Unmatched identifiers give ProtocolType.Unknown, which
 * ModuleValidator rejects with NotSupportedException.
 */
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;

namespace Cynerix.iM2.Hardware.Anybus.Identification
{
    internal class ProtocolIdentifier : IProtocolIdentifier
    {
        public ProtocolType Identify(UniqueModuleIdentifier moduleIdentifier)
        {
            switch (moduleIdentifier)
            {
                case UniqueModuleIdentifier.Profibus:
                    return ProtocolType.Profibus;
                // Single-port M30 and both two-port variants share one protocol, so validation
                // needs only one configuration type per protocol.
                case UniqueModuleIdentifier.ProfinetM30:
                case UniqueModuleIdentifier.DualProfinetM40:
                case UniqueModuleIdentifier.DualProfinetM30:
                    return ProtocolType.ProfinetIo;
                case UniqueModuleIdentifier.EthernetIpM30:
                case UniqueModuleIdentifier.DualEthernetIpM40:
                case UniqueModuleIdentifier.DualEthernetIpM30:
                    return ProtocolType.EthernetIp;
                case UniqueModuleIdentifier.ModbusRtuM30:
                    return ProtocolType.ModbusRtu;
                case UniqueModuleIdentifier.DualModbusTcp:
                    return ProtocolType.ModbusTcp;
                default:
                    return ProtocolType.Unknown;
            }
        }
    }
}
